// Stand-in for UtilLibrary.Strings of the maker's utility library: compares names as a person reads them.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace UtilLibrary
{
    public static class Strings
    {
        /// <summary>True when the texts are equal apart from case, accents and surrounding spaces.</summary>
        public static bool Comparar(string a, string b)
        {
            return string.Equals(SemAcentos(a), SemAcentos(b), StringComparison.OrdinalIgnoreCase);
        }

        private static string SemAcentos(string texto)
        {
            var decomposto = (texto ?? string.Empty).Trim().Normalize(NormalizationForm.FormD);
            return new string(decomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
        }
    }
}
