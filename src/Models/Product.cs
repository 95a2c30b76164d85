/*
 * Pairs an integer Id with a Name string, both freely settable.
 */
namespace ValraTo.Models
{
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
