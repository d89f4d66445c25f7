/*
 * Provides password hashing and verification with bcrypt, shared passwords and session tokens
 * built on account and session salts, a password policy check, and reversible AES string
 * encryption keyed by the configured secret. Bcrypt hashes and new encrypted strings both carry a
 * "hash:" prefix. Strings without that prefix are handled as the older encrypted format, which is
 * decrypted with a fixed seed. MigratePwd turns such legacy passwords into bcrypt hashes.
 */
using BCrypt.Net;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;


namespace IPSxCore
{
    public class Crypto
    {
        // Note : can't modify this string, otherwise old encrypted string will no longer be working !!
        static readonly byte[] OldSeed = Encoding.ASCII.GetBytes("OLD_SEED_PLACEHOLDER");


        /// <summary>
        /// Crytographic hash function
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string Hash(byte[] input)
        {
#pragma warning disable CA5351
            HashAlgorithm hashAlgorithm = new MD5CryptoServiceProvider();
            byte[] bytesHashed = hashAlgorithm.ComputeHash(input);
#pragma warning restore
            return Convert.ToBase64String(bytesHashed);
        }

        /// <summary>
        /// Interleaves a 1-based position after each character, behind a leading "0"; for example,
        /// "ab" becomes "0a1b2". Hashing and checking must both apply this to the password.
        /// </summary>
        private static string SaltPwd(string pwd)
        {
            var sb = new StringBuilder();
            if (string.IsNullOrEmpty(pwd))
                pwd = "";
            char[] charArray = pwd.ToCharArray();

            sb.Append("0");
            for (int idx = 0; idx < charArray.Length; idx++)
            {
                sb.Append(charArray[idx]);
                sb.AppendFormat("{0}", idx + 1);
            }
            return sb.ToString();

        }



        /// <summary>
        /// Reads the secret on every access, so changing it makes earlier "hash:" ciphertexts
        /// undecryptable.
        /// </summary>
        private static string Seed
        {
            get => SystemVariables.Secret;
        }

        public static string HashPwd(string pwd)
        {
            if (string.IsNullOrEmpty(pwd))
                pwd = "";
            // The "hash:" prefix is what CheckUserPwd and MigratePwd test to recognise a bcrypt
            // hash.
            return "hash:" + BCrypt.Net.BCrypt.HashPassword(SaltPwd(pwd));
        }

        public static bool CheckUserPwd(string password, string hashedPassword)
        {
            if (string.IsNullOrEmpty(password))
                password = "";
            if (hashedPassword.StartsWith("hash:"))
            {
                // Substring(5) drops the "hash:" prefix before the hash is given to bcrypt.
                string hashVal = hashedPassword.Substring(5);
                var isMatch = BCrypt.Net.BCrypt.Verify(SaltPwd(password), hashVal, false, HashType.SHA384);
                return isMatch;
            }

            return false;
        }

        /// <summary>
        /// A prefixed value is returned unchanged. An unprefixed value is decrypted with the old
        /// seed and rehashed. If that decryption fails for non-empty input, the value is returned
        /// as is and migrated stays false. Empty input still proceeds, and HashPwd treats a null
        /// result as an empty password.
        /// </summary>
        public static string MigratePwd(string pwd, ref bool migrated)
        {
            migrated = false;
            if (string.IsNullOrEmpty(pwd))
                pwd = "";
            if (pwd.StartsWith("hash:"))
            {
                return pwd;
            }
            else
            {
                var decryptedPwd = DecryptOld(pwd);
                if (decryptedPwd == null && pwd != "")
                    return pwd;
                migrated = true;
                return HashPwd(decryptedPwd);
            }
        }

        public static string GenerateSalt()
        {
            return BCrypt.Net.BCrypt.GenerateSalt();
        }

        public static string GenerateSharedPassword(string password, string accountSalt)
        {
            // Unlike HashPwd, the password is not salted here, and the caller supplies the bcrypt
            // salt.
            return "hash:" + BCrypt.Net.BCrypt.HashPassword(password, accountSalt);
        }

        public static bool CheckSharedPassword(string password, string sharedPassword)
        {
            if (string.IsNullOrEmpty(password))
                password = "";
            if (sharedPassword.StartsWith("hash:"))
            {
                string hashVal = sharedPassword.Substring(5);
                var isMatch = BCrypt.Net.BCrypt.Verify(password, hashVal, false, HashType.SHA384);
                return isMatch;
            }

            return false;
        }

        public static string GenerateAuthenticationToken(string password, string accountSalt, string sessionSalt)
        {
            // Hashes the prefixed shared password, so this overload yields the same token as the
            // two-argument overload given GenerateSharedPassword(password, accountSalt).
            return BCrypt.Net.BCrypt.HashPassword(GenerateSharedPassword(password, accountSalt), sessionSalt);
        }

        public static string GenerateAuthenticationToken(string sharedPassword, string sessionSalt)
        {
            return BCrypt.Net.BCrypt.HashPassword(sharedPassword, sessionSalt);
        }

        public static bool CheckAuthenticationToken(string sharedPassword, string authenticationToken)
        {
            if (string.IsNullOrEmpty(sharedPassword))
                sharedPassword = "";
            // The token was hashed from the prefixed shared password, so the check goes against
            // the full string, including "hash:".
            if (sharedPassword.StartsWith("hash:"))
            {
                var isMatch = BCrypt.Net.BCrypt.Verify(sharedPassword, authenticationToken, false, HashType.SHA384);
                return isMatch;
            }

            return false;
        }

        /// <summary>
        /// Requires at least eight characters with a letter, a digit, an upper-case letter, a
        /// lower-case letter and a character that is not a letter or digit: "Abcdefg1" fails only
        /// the last rule, while "Abcdef1!" passes.
        /// </summary>
        public static bool CheckPasswordPolicy(string password)
        {
            if (string.IsNullOrEmpty(password))
                return false;
            if (password.Length < 8)
                return false;
            if (!password.Any(char.IsLetter))// letters from any language
                return false;
            if (!password.Any(char.IsDigit))// digits from any language
                return false;
            // check and letters are not case sensitive
            if (!password.Any(char.IsUpper))
                return false;
            if (!password.Any(char.IsLower))
                return false;
            if (password.All(char.IsLetterOrDigit))// if it doesn't contains any special character
                return false;

            return true;
        }

        public static string Encrypt(string input)
        {
            try
            {
                // Any exception, such as a null input, makes this return an empty string instead
                // of propagating.
                return "hash:" + Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(input), Seed));
            }
            catch (Exception)
            {
            }

            return "";
        }


        private static byte[] Encrypt(byte[] input, string seed)
        {
#pragma warning disable CA5379
#pragma warning disable CA5388

            PasswordDeriveBytes pwdBytes = new PasswordDeriveBytes(seed, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
            MemoryStream memStream = new MemoryStream();
            using (RijndaelManaged aesProvider = new RijndaelManaged())
            {
                // The key and the IV are read in turn from the same derived byte stream, so
                // Decrypt must request them in the same order and sizes.
                aesProvider.Key = pwdBytes.GetBytes(aesProvider.KeySize / 8);
                aesProvider.IV = pwdBytes.GetBytes(aesProvider.BlockSize / 8);

                var cryptoStream = new CryptoStream(memStream, aesProvider.CreateEncryptor(), CryptoStreamMode.Write);
                cryptoStream.Write(input, 0, input.Length);
                // Closing flushes the final padded block into the memory stream. ToArray still
                // works after the MemoryStream is closed.
                cryptoStream.Close();
            }

#pragma warning restore
            return memStream.ToArray();
        }

        public static string Decrypt(string input)
        {
            try
            {
                // Dispatches on the prefix: a prefixed value is decrypted with the current secret,
                // and any other value is tried with the old seed. Both a legacy failure and an
                // exception give an empty string.
                return (input.StartsWith("hash:")) ? Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(input.Substring(5)), Seed)) : DecryptOld(input) ?? "";
            }
            catch (Exception)
            {
            }

            return "";
        }

        /// <summary>
        /// Returns null on failure rather than an empty string, which lets MigratePwd tell a failed
        /// decryption from an empty result.
        /// </summary>
        private static string DecryptOld(string input)
        {
            try
            {
                return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(input), Encoding.ASCII.GetString(OldSeed)));
            }
            catch (Exception)
            {
            }

            return null;
        }
        /// <summary>
        /// Mirrors the private Encrypt with the same salt and the same key-then-IV order, but uses
        /// a decryptor. Wrong padding or a wrong key throws, and the callers catch it.
        /// </summary>
        private static byte[] Decrypt(byte[] input, string seed)
        {
#pragma warning disable CA5379
#pragma warning disable CA5388
            PasswordDeriveBytes pwdBytes = new PasswordDeriveBytes(seed, Encoding.ASCII.GetBytes("SALT_PLACEHOLDER"));
#pragma warning restore
            MemoryStream memStream = new MemoryStream();

#pragma warning disable CA5379
            using (RijndaelManaged aesProvider = new RijndaelManaged())
            {
                aesProvider.Key = pwdBytes.GetBytes(aesProvider.KeySize / 8);
                aesProvider.IV = pwdBytes.GetBytes(aesProvider.BlockSize / 8);

                var cryptoStream = new CryptoStream(memStream, aesProvider.CreateDecryptor(), CryptoStreamMode.Write);
                cryptoStream.Write(input, 0, input.Length);
                cryptoStream.Close();
            }
#pragma warning restore
            return memStream.ToArray();
        }
    }
}
