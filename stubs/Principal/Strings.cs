// Stand-in for UtilLibrary.Strings of the maker's utility library: text without accents, as the banks' files take it.
using System.Globalization;
using System.Linq;
using System.Text;

namespace UtilLibrary
{
    public static class Strings
    {
        /// <summary>The text with its accents and cedillas taken off (ã → a, ç → c).</summary>
        public static string RemoverAcentos(string texto)
        {
            var decomposto = (texto ?? string.Empty).Normalize(NormalizationForm.FormD);
            return new string(decomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray())
                .Normalize(NormalizationForm.FormC);
        }
    }
}
