// Stand-in for the maker's Otimiza.Validations (also called Talberia.Validations): the check of an e-mail address,
// written from how the library's classes call it. An empty address passes: a required address has its own rule.
using System.Text.RegularExpressions;

namespace Otimiza
{
    public static class Validations
    {
        public static bool EmailValid(string email)
        {
            return string.IsNullOrEmpty(email) || Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        }
    }
}
