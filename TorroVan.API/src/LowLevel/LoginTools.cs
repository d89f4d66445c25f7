using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using TorroVan.Messages;

namespace TorroVan.LowLevel
{
    /// <summary>
    /// Tools to login.
    /// </summary>
    public class LoginTools
    {
        /// <summary>
        /// Prepares the login inf.
        /// </summary>
        /// <returns>The login inf.</returns>
        /// <param name="database">Database.</param>
        /// <param name="username">Username.</param>
        /// <param name="onBehalfOf">On behalf of.</param>
        /// <param name="language">Language.</param>
        public static MLogin PrepareLoginInf(String database, String username, String onBehalfOf, String language)
        {
            // Database, user and language are always set. OnBehalfOf is left unset when the
            // argument is null or empty.
            MLogin loginInf = new MLogin();
            loginInf.Database = new MCode();
            loginInf.Database.Code = database;
            loginInf.User = new MCode();
            loginInf.User.Code = username;
            loginInf.Language = language;
            if (!String.IsNullOrEmpty(onBehalfOf))
            {
                loginInf.OnBehalfOf = new MCode();
                loginInf.OnBehalfOf.Code = onBehalfOf;
            }

            return loginInf;
        }

        /// <summary>
        /// Completes the login inf with M d5 hash.
        /// </summary>
        /// <param name="logininf">Logininf.</param>
        /// <param name="password">Password.</param>
        public static void CompleteLoginInfWithMD5Hash(MLogin logininf, String password)
        {
            // get a string encoder
            Encoding utf8 = new UTF8Encoding(false); // true to set encoder issue a preamble

            // convert the string to a byte array using UTF8 encoding
            byte[] passwordBuf = utf8.GetBytes(password);
            // A null password makes GetBytes throw ArgumentNullException. The 16-byte digest
            // becomes 32 lowercase hex characters.
            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] hashMd5 = md5.ComputeHash(passwordBuf);
            logininf.Password = DecodeHexStr(hashMd5);
        }

        /// <summary>
        /// Completes the login inf with RSA password.
        /// </summary>
        /// <param name="logininf">Logininf.</param>
        /// <param name="password">Password.</param>
        public static void CompleteLoginInfWithRSAPassword(MLogin logininf, String password)
        {
            // get a string encoder
            Encoding utf8 = new UTF8Encoding ( false ); // true to set encoder issue a preamble

            // convert the string to a byte array using UTF8 encoding
            byte[] passwordBuf = utf8.GetBytes (password);
            // Only the exponent and modulus below are set, so this provider holds a public key and
            // can encrypt but not decrypt.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider ();
            RSAParameters keyInfo = new RSAParameters();
            {
                keyInfo.Exponent = System.Convert.FromBase64String("AQAB");
                keyInfo.Modulus = System.Convert.FromBase64String("c9VYGsXNtIOUo2ODXRrqOAQ84U4QoLvja319d1bCuXY+yDwoNVl6RcdjxgCnFBDGE+Wi3VtLlj7QfPEA6w68N+C74KqYHmyBAeGysJ5JL3JF7imKlyWqqBcZ3jtonGsNIx6FwQ5cpZevYOJeEtpa1AVDvaANRD+q8BwXQmh/6+M=");

                // Import parameters from encryption key provided
                rsa.ImportParameters(keyInfo);

                // Encrypt the data and put it to string
                byte[] cipherbytes = rsa.Encrypt(passwordBuf, false);
                // Passing false selects PKCS#1 v1.5 padding, which is random, so one password
                // gives a different Base64 string on each call.
                logininf.Password = System.Convert.ToBase64String(cipherbytes);
            }
        }

        /// <summary>
        /// Gets the RSA password.
        /// </summary>
        /// <returns>The RSA password.</returns>
        /// <param name="password">Password.</param>
        public static String GetRSAPassword(String password)
        {
            // get a string encoder
            Encoding utf8 = new UTF8Encoding(false); // true to set encoder issue a preamble

            // convert the string to a byte array using UTF8 encoding
            Byte[] passwordBuf = utf8.GetBytes(password);
            // Same key and padding as CompleteLoginInfWithRSAPassword, and the two must change
            // together.
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            RSAParameters keyInfo = new RSAParameters();
            {
                keyInfo.Exponent = System.Convert.FromBase64String("AQAB");
                keyInfo.Modulus = System.Convert.FromBase64String("c9VYGsXNtIOUo2ODXRrqOAQ84U4QoLvja319d1bCuXY+yDwoNVl6RcdjxgCnFBDGE+Wi3VtLlj7QfPEA6w68N+C74KqYHmyBAeGysJ5JL3JF7imKlyWqqBcZ3jtonGsNIx6FwQ5cpZevYOJeEtpa1AVDvaANRD+q8BwXQmh/6+M=");

                // Import parameters from encryption key provided
                rsa.ImportParameters(keyInfo);
                return System.Convert.ToBase64String(rsa.Encrypt(passwordBuf, false));
            }
        }

        /// <summary>
        /// Convert a byte array to an hexa decimal string
        /// </summary>
        /// <param name="buf">The byte array to convert.</param>
        /// <returns>Tthe converted hex string.</returns>
        private static string DecodeHexStr(byte[] buf)
        {
            int nb = buf.Length;
            int pos = 0;
            StringWriter strWriter = new StringWriter();

            // Two characters per byte, high nibble first.
            while (nb-- > 0)
            {
                Byte tmpByte = buf[pos++];

                int v = (tmpByte >> 4) & 0xF;

                // 'W' is 87, so nibble 10 maps to 97, 'a', and digits 0 to 9 map from '0'. Byte
                // 0xAF gives "af".
                strWriter.Write((char)(v >= 10 ? 'W' + v : '0' + v));

                v = tmpByte & 0xF;

                strWriter.Write((char)(v >= 10 ? 'W' + v : '0' + v));

            }
            return strWriter.ToString();
        }
    }
}
