/*
 * Checks the format of sign-in e-mail addresses and passwords with regular expressions.
 */
using System.Text.RegularExpressions;

namespace ValraTo
{
    static class Validator
    {
        public static bool IsEmailValid(string email)
        {
            string pattern = @"^[\w-\.\+]+@([\w-]+\.)+[\w-]{2,}$";
            return Regex.Match(email, pattern, RegexOptions.IgnoreCase).Success;
        }

        public static bool IsPasswordValid(string password)
        {
            string pattern = @"^.{6,32}$";
            // Any space fails first; after that the password must have 6 to 32 characters, none of
            // them a line break.
            for (int i = 0; i < password.Length; i++)
            {
                if (password[i] == ' ')
                    return false;
            }
            return Regex.Match(password, pattern, RegexOptions.IgnoreCase).Success;
        }
    }
}
