// Stand-in for UtilLibrary.Strings of the maker's utility library: compares names as a person reads them, and gives
// text without accents, as the banks' files take it.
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

        /// <summary>The text with its accents and cedillas taken off (ã → a, ç → c).</summary>
        public static string RemoverAcentos(string texto)
        {
            var decomposto = (texto ?? string.Empty).Normalize(NormalizationForm.FormD);
            return new string(decomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
                .Normalize(NormalizationForm.FormC);
        }

        private static string SemAcentos(string texto)
        {
            var decomposto = (texto ?? string.Empty).Trim().Normalize(NormalizationForm.FormD);
            return new string(decomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
        }
    }
}
