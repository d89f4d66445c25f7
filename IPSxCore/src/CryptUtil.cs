/*
 * Undoes a position-dependent XOR mask on each character of an encoded licence string, returning a
 * string of the same length.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace IPSxCore
{
    /// <summary>
    /// IPSx encryption Utility
    /// </summary>
    public static class CryptUtil
    {
        public static string DecodeLicense(string EncodedLicence)
        {
            int LastPos = 3;

            StringBuilder sb = new StringBuilder(70);

            for (int i = 0; i < EncodedLicence.Length; i++)
            {
                if (i % 2 == 0)
                    LastPos += 3;
                else
                    LastPos--;

                char ch = EncodedLicence[i];

                // LastPos is updated before the mask (i * (2 + LastPos)) % 16 is computed: i=0
                // gives 0, i=1 gives 7, and i=2 gives 4.
                sb.Append((char)(((ch) ^ ((i * (2 + LastPos)) % 16))));
            }

            return sb.ToString();
        }
    }
}
