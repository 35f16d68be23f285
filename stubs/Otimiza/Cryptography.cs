// Stand-in for Otimiza.Cryptography of the maker's Otimiza library: the one-way encoding of the users' passwords
// (the value kept in Financeiro_Usuarios.Senha and compared by Financeiro_Usuarios_AlterarSenha).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Otimiza
{
    public static class Cryptography
    {
        /// <summary>The password's SHA-256 hash in Base64: the same text always gives the same code.</summary>
        public static string EncodePassword(string password)
        {
            using (var sha = SHA256.Create())
            {
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(password ?? string.Empty)));
            }
        }
    }
}
