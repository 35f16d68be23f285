// Stand-in for the maker's Otimiza.MaskedString (also called Talberia.MaskedString): puts a mask such as
// "###.###.###-##" on a value and takes it off again, written from how the library's classes call it.
using System.Linq;

namespace Otimiza
{
    public static class MaskedString
    {
        /// <summary>The value without its mask: only its letters and digits.</summary>
        public static string RemoveMask(string value)
        {
            return value == null ? string.Empty : new string(value.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>Each '#' of the mask takes the value's next character; a value that does not fill the mask is kept.</summary>
        public static string RenderMask(string value, string mask)
        {
            return RenderMask(value, new[] { mask });
        }

        /// <summary>Renders the value with the first mask whose '#' count is the value's length.</summary>
        public static string RenderMask(string value, string[] masks)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            var mask = masks.FirstOrDefault(m => m.Count(c => c == '#') == value.Length);
            if (mask == null) return value;
            var next = 0;
            return new string(mask.Select(c => c == '#' ? value[next++] : c).ToArray());
        }
    }
}
