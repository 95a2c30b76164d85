using System.Text;

namespace ValraTo.Helpers
{
    public static class Rot13
    {
        public static string Encode(string message)
        {
            if (string.IsNullOrEmpty(message))
                return "";
            StringBuilder result = new StringBuilder(message.Length);
            foreach (char c in message)
            {
                if (c >= 'a' && c <= 'z')
                    result.Append((char)('a' + (c - 'a' + 13) % 26));
                else if (c >= 'A' && c <= 'Z')
                    result.Append((char)('A' + (c - 'A' + 13) % 26));
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        public static string Decode(string encoded)
        {
            return Encode(encoded);
        }
    }
}
