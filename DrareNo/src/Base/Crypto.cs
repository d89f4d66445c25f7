using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DrareNo.Base
{
    /// <summary>
    /// Password protection for configuration files: AES over UTF-8 text, written as Base64.
    /// The host writes passwords with DrareNo.Tools.Encrypt, which is this Encrypt.
    /// </summary>
    public static class Crypto
    {
        private static readonly byte[] Key;
        private static readonly byte[] IV;

        static Crypto()
        {
            using (var derive = new Rfc2898DeriveBytes("DrareNo.Base.Crypto", Encoding.ASCII.GetBytes("DrareNo-Config"), 1000))
            {
                Key = derive.GetBytes(32);
                IV = derive.GetBytes(16);
            }
        }

        public static string Encrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            using (var aes = Aes.Create())
            using (var encryptor = aes.CreateEncryptor(Key, IV))
            {
                var plain = Encoding.UTF8.GetBytes(value);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        /// <summary>
        /// Undoes Encrypt. Text that is not an encrypted value (a password typed into a file by
        /// hand) is returned as it is.
        /// </summary>
        public static string Decrypt(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            try
            {
                var cipher = Convert.FromBase64String(value);
                using (var aes = Aes.Create())
                using (var decryptor = aes.CreateDecryptor(Key, IV))
                {
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
                }
            }
            catch (FormatException)
            {
                return value;
            }
            catch (CryptographicException)
            {
                return value;
            }
        }
    }
}
