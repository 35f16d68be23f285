// Stand-in for the maker's OtimizaCsla.Validation.Rules (also called TalberiaCsla.Validation): the rules for a CPF or
// CNPJ and an e-mail address, written from how the library's classes add them. An empty value passes: the required
// rules are added on their own.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Csla.Validation;

namespace OtimizaCsla.Validation
{
    public static class Rules
    {
        private static string Value(object target, RuleArgs e)
        {
            var property = target.GetType().GetProperty(e.PropertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (property == null) throw new ArgumentException("Propriedade inexistente: " + e.PropertyName);
            return Convert.ToString(property.GetValue(target, null)) ?? string.Empty;
        }

        /// <summary>A CPF (11 digits) or a CNPJ (14 digits) whose check digits are right.</summary>
        public static bool CpfCnpjValidate(object target, RuleArgs e)
        {
            var value = Value(target, e);
            var digitos = new string(value.Where(char.IsDigit).ToArray());
            if (value.Length == 0 || (digitos.Length == 11 && CpfValido(digitos)) || (digitos.Length == 14 && CnpjValido(digitos)))
                return true;
            e.Description = string.Format("{0} não é um CPF ou CNPJ válido.", e.PropertyName);
            return false;
        }

        public static bool EmailValidate(object target, RuleArgs e)
        {
            var value = Value(target, e);
            if (value.Length == 0 || Regex.IsMatch(value, @"^[^@\s]+@[^@\s]+\.[^@\s]+$")) return true;
            e.Description = string.Format("{0} não é um e-mail válido.", e.PropertyName);
            return false;
        }

        private static bool CpfValido(string d)
        {
            if (d.Distinct().Count() == 1) return false;
            return Digito(d, 9, i => 10 - i) == d[9] - '0' && Digito(d, 10, i => 11 - i) == d[10] - '0';
        }

        private static bool CnpjValido(string d)
        {
            if (d.Distinct().Count() == 1) return false;
            return Digito(d, 12, i => 2 + (11 - i) % 8) == d[12] - '0' && Digito(d, 13, i => 2 + (12 - i) % 8) == d[13] - '0';
        }

        /// <summary>The check digit of the first n digits, each weighted by its position (modulo 11).</summary>
        private static int Digito(string d, int n, Func<int, int> peso)
        {
            var soma = 0;
            for (var i = 0; i < n; i++) soma += (d[i] - '0') * peso(i);
            var resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }
    }
}
