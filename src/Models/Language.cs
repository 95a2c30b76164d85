/*
 * Stores a language's code, name and text direction, all set together by the constructor and still
 * writable afterwards.
 */
namespace ValraTo.Models
{
    public class Language
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Direction { get; set; }

        public Language(string code, string name, string direction)
        {
            Code = code;
            Name = name;
            Direction = direction;
        }
    }
}
