using System;
using System.Security.Cryptography;
using System.Text;

namespace TorroVan.SDK.Tools
{
    /// <summary>
    /// Keys of the user on this machine: the same values in every process of the user, so that
    /// they can name shared files and mutexes and protect the saved passwords.
    /// </summary>
    public static class KeyGen
    {
        private static string Hash(string text)
        {
            using (var sha = SHA256.Create()) {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        /// <summary>
        /// Key of the user and machine (hexadecimal).
        /// </summary>
        public static string GetKeyValue()
        {
            return Hash(Environment.UserDomainName + "\\" + Environment.UserName + "@" + Environment.MachineName).Substring(0, 32);
        }

        /// <summary>
        /// Key encrypting the passwords saved for the user on this machine.
        /// </summary>
        public static string GetEncriptionKeyValue()
        {
            return Hash("password key:" + Environment.UserName + "@" + Environment.MachineName);
        }
    }
}
