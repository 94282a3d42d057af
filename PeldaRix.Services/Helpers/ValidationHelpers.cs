/*
 * Checks email syntax. Null, empty or whitespace input fails at once; otherwise a case-insensitive
 * pattern anchored by \A and \z must match the whole string, so trailing text fails.
 */
using System.Net.Mail;
using System.Text.RegularExpressions;

namespace PeldaRix.Services.Helpers
{
    public static class ValidationHelpers
    {
        public static bool IsEmailValid(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return false;

            return Regex.IsMatch(email, @"\A(?:[a-z0-9!#$%&'*+/=?^_`{|}~-]+(?:\.[a-z0-9!#$%&'*+/=?^_`{|}~-]+)*@(?:[a-z0-9](?:[a-z0-9-]*[a-z0-9])?\.)+[a-z0-9](?:[a-z0-9-]*[a-z0-9])?)\z",RegexOptions.IgnoreCase);
        }
    }
}
