// Stand-in for UtilLibrary.FormatHelpers of the maker's utility library: the CPF/CNPJ mask.
using System.Linq;

namespace UtilLibrary
{
    public static class FormatHelpers
    {
        /// <summary>Masks 11 digits as a CPF (000.000.000-00) and 14 as a CNPJ (00.000.000/0000-00); other text is kept.</summary>
        public static string FormatarCpfCnpj(string valor)
        {
            if (valor == null) return string.Empty;
            var digitos = new string(valor.Where(char.IsDigit).ToArray());
            if (digitos.Length == 11 && digitos.Length == valor.Length)
                return long.Parse(digitos).ToString(@"000\.000\.000\-00");
            if (digitos.Length == 14 && digitos.Length == valor.Length)
                return long.Parse(digitos).ToString(@"00\.000\.000\/0000\-00");
            return valor;
        }
    }
}
