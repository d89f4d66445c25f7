/*
 * Encrypts and decrypts strings in two ways, each returning base 64 text. The ECB pair derives a
 * Triple DES key from a string, so the same key and useHashing flag must be given to both
 * directions. The DPAPI pair uses the data protection of the current Windows user and takes no
 * key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// Encryption of the passwords kept by the SDK: with a key (Triple DES, ECB) in the saved
    /// connections, with the user's data protection (DPAPI) in the stored context.
    /// </summary>
    public static class EncryptionHelper
    {
        private static TripleDESCryptoServiceProvider CreateAlgorithm(string key, bool useHashing)
        {
            byte[] keyBytes;
            // With hashing, MD5 turns any key into 16 bytes. Without it, the UTF-8 bytes of the
            // key are used as they are, and setting Key throws unless they form a valid Triple DES
            // key length (16 or 24 bytes).
            if (useHashing) {
                using (var md5 = new MD5CryptoServiceProvider()) {
                    keyBytes = md5.ComputeHash(Encoding.UTF8.GetBytes(key));
                }
            } else {
                keyBytes = Encoding.UTF8.GetBytes(key);
            }
            // PKCS7 pads to whole 8-byte blocks: a 5-byte text becomes 8 encrypted bytes, which is
            // 12 base 64 characters.
            return new TripleDESCryptoServiceProvider { Key = keyBytes, Mode = CipherMode.ECB, Padding = PaddingMode.PKCS7 };
        }

        /// <returns>The encrypted text in base 64</returns>
        public static string EncryptStringUsingECB(string text, string key, bool useHashing)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (var algorithm = CreateAlgorithm(key, useHashing))
            using (var encryptor = algorithm.CreateEncryptor()) {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <param name="encrypted">Encrypted text in base 64</param>
        public static string DecryptStringUsingECB(string encrypted, string key, bool useHashing)
        {
            // Input that is not valid base 64 throws FormatException before any decryption.
            byte[] data = Convert.FromBase64String(encrypted);
            using (var algorithm = CreateAlgorithm(key, useHashing))
            using (var decryptor = algorithm.CreateDecryptor()) {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string EncryptStringUsingDPAPI(string text)
        {
            // Null and empty text both give an empty string without calling DPAPI.
            if (string.IsNullOrEmpty(text))
                return string.Empty;
            // With CurrentUser scope and no extra entropy, only the same Windows user can
            // unprotect the result.
            byte[] data = ProtectedData.Protect(Encoding.UTF8.GetBytes(text), null, DataProtectionScope.CurrentUser);
            return Convert.ToBase64String(data);
        }

        public static string DecryptStringUsingDPAPI(string encrypted)
        {
            byte[] data = ProtectedData.Unprotect(Convert.FromBase64String(encrypted), null, DataProtectionScope.CurrentUser);
            return Encoding.UTF8.GetString(data);
        }
    }
}
