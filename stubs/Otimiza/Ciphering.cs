// Stand-in for Otimiza.Ciphering.AES (also called Talberia.Ciphering.AES) of the maker's Otimiza library: encrypts and
// decrypts a text with AES under a key derived from the caller's token. The same text and token always give the same
// cipher text (callers compare cipher texts to see whether a value changed).
using System;
using System.Security.Cryptography;
using System.Text;

namespace Otimiza.Ciphering
{
    public static class AES
    {
        public enum AESCryptographyLevel
        {
            AES128 = 128
        }

        private static readonly byte[] Salt = Encoding.UTF8.GetBytes("Otimiza.Ciphering.AES");

        /// <summary>The text encrypted, in Base64.</summary>
        public static string Encrypt(string text, string token, AESCryptographyLevel level)
        {
            var data = Encoding.UTF8.GetBytes(text ?? string.Empty);
            using (var aes = Create(token, level))
            using (var encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>The text that Encrypt gave as the Base64 cipher text.</summary>
        public static string Decrypt(string cipherText, string token, AESCryptographyLevel level)
        {
            var data = Convert.FromBase64String(cipherText);
            using (var aes = Create(token, level))
            using (var decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes Create(string token, AESCryptographyLevel level)
        {
            using (var derive = new Rfc2898DeriveBytes(token ?? string.Empty, Salt, 1000))
            {
                var aes = Aes.Create();
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = derive.GetBytes((int)level / 8);
                aes.IV = derive.GetBytes(16);
                return aes;
            }
        }
    }
}
