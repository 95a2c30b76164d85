/*
 * Carries one settable Message string and has no other members.
 */
namespace ValraTo.Models
{
    public class ErrorApiResponse
    {
        public string Message { get; set; }
    }
}
