// Stand-in for Chilkat .NET's SshKey (namespace Chilkat): reads an RSA key in PuTTY's .ppk
// format (version 2, unencrypted or aes256-cbc) and writes it as an OpenSSH PEM key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;

namespace Chilkat
{
    public class SshKey
    {
        private RsaKey _key;

        public string Password { get; set; }
        public string LastErrorText { get; private set; } = "";

        public string LoadText(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// False when the text is no RSA PuTTY key, or its MAC does not match (an encrypted key
        /// read without, or with a wrong, Password).
        /// </summary>
        public bool FromPuttyPrivateKey(string text)
        {
            try
            {
                var lines = text.Replace("\r", "").Split('\n');
                var headers = new Dictionary<string, string>();
                byte[] publicBlob = null, privateBlob = null;
                for (var i = 0; i < lines.Length; i++)
                {
                    var colon = lines[i].IndexOf(": ", StringComparison.Ordinal);
                    if (colon < 0)
                        continue;
                    var name = lines[i].Substring(0, colon);
                    var value = lines[i].Substring(colon + 2);
                    headers[name] = value;
                    if (name == "Public-Lines" || name == "Private-Lines")
                    {
                        var count = int.Parse(value);
                        var blob = Convert.FromBase64String(string.Concat(lines.Skip(i + 1).Take(count)));
                        if (name == "Public-Lines") publicBlob = blob; else privateBlob = blob;
                        i += count;
                    }
                }
                if (!headers.TryGetValue("PuTTY-User-Key-File-2", out var algorithm) || algorithm != "ssh-rsa" || publicBlob == null || privateBlob == null)
                    throw new FormatException("Not an RSA key in PuTTY format version 2");
                var encryption = headers["Encryption"];
                var passphrase = encryption == "none" ? "" : Password ?? "";
                if (encryption == "aes256-cbc")
                {
                    var key = Sha1(new byte[] { 0, 0, 0, 0 }, passphrase).Concat(Sha1(new byte[] { 0, 0, 0, 1 }, passphrase)).Take(32).ToArray();
                    using (var aes = Aes.Create())
                    {
                        aes.Mode = CipherMode.CBC;
                        aes.Padding = PaddingMode.None;
                        privateBlob = aes.CreateDecryptor(key, new byte[16]).TransformFinalBlock(privateBlob, 0, privateBlob.Length);
                    }
                }
                else if (encryption != "none")
                    throw new FormatException($"Unknown encryption {encryption}");

                var mac = new MemoryStream();
                foreach (var part in new[] { Encoding.UTF8.GetBytes(algorithm), Encoding.UTF8.GetBytes(encryption), Encoding.UTF8.GetBytes(headers.TryGetValue("Comment", out var comment) ? comment : ""), publicBlob, privateBlob })
                {
                    var length = BitConverter.GetBytes(part.Length);
                    Array.Reverse(length);
                    mac.Write(length, 0, 4);
                    mac.Write(part, 0, part.Length);
                }
                using (var hmac = new HMACSHA1(Sha1(Encoding.ASCII.GetBytes("putty-private-key-file-mac-key"), passphrase)))
                {
                    var expected = BitConverter.ToString(hmac.ComputeHash(mac.ToArray())).Replace("-", "").ToLowerInvariant();
                    if (expected != headers["Private-MAC"].ToLowerInvariant())
                        throw new CryptographicException("MAC mismatch: wrong password or damaged key");
                }

                var pub = new SshReader(publicBlob);
                pub.ReadString();
                var e = pub.ReadMpint();
                var n = pub.ReadMpint();
                var priv = new SshReader(privateBlob);
                _key = new RsaKey(n, e, priv.ReadMpint(), priv.ReadMpint(), priv.ReadMpint());
                LastErrorText = "";
                return true;
            }
            catch (Exception ex)
            {
                _key = null;
                LastErrorText = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// The key as PEM ("RSA PRIVATE KEY"), encrypted with Password (AES-128-CBC, OpenSSL's
        /// key derivation) when asked.
        /// </summary>
        public string ToOpenSshPrivateKey(bool encrypt)
        {
            if (_key == null)
                return null;
            return encrypt ? _key.ToPem(Password ?? "") : _key.ToPem(null);
        }

        private static byte[] Sha1(byte[] prefix, string passphrase)
        {
            using (var sha1 = SHA1.Create())
                return sha1.ComputeHash(prefix.Concat(Encoding.UTF8.GetBytes(passphrase)).ToArray());
        }

        private class SshReader
        {
            private readonly byte[] _data;
            private int _position;

            public SshReader(byte[] data)
            {
                _data = data;
            }

            public byte[] ReadString()
            {
                var length = (_data[_position] << 24) | (_data[_position + 1] << 16) | (_data[_position + 2] << 8) | _data[_position + 3];
                var result = new byte[length];
                Array.Copy(_data, _position + 4, result, 0, length);
                _position += 4 + length;
                return result;
            }

            public BigInteger ReadMpint()
            {
                var bytes = ReadString();
                return new BigInteger(bytes.Reverse().Concat(new byte[] { 0 }).ToArray());
            }
        }
    }

    /// <summary>
    /// An RSA private key from its numbers, written as PKCS#1 DER in PEM.
    /// </summary>
    internal class RsaKey
    {
        private readonly BigInteger[] _numbers;

        public RsaKey(BigInteger n, BigInteger e, BigInteger d, BigInteger p, BigInteger q)
        {
            _numbers = new[] { BigInteger.Zero, n, e, d, p, q, d % (p - 1), d % (q - 1), BigInteger.ModPow(q, p - 2, p) };
        }

        public RsaKey(RSAParameters k) : this(Number(k.Modulus), Number(k.Exponent), Number(k.D), Number(k.P), Number(k.Q))
        {
        }

        private static BigInteger Number(byte[] bigEndian)
        {
            return new BigInteger(bigEndian.Reverse().Concat(new byte[] { 0 }).ToArray());
        }

        public string ToPem(string password)
        {
            var body = new List<byte>();
            foreach (var number in _numbers)
                body.AddRange(Der(0x02, number.ToByteArray().Reverse().ToArray()));
            var der = Der(0x30, body.ToArray());

            var pem = new StringBuilder("-----BEGIN RSA PRIVATE KEY-----\n");
            if (password != null)
            {
                var iv = new byte[16];
                using (var random = RandomNumberGenerator.Create())
                    random.GetBytes(iv);
                byte[] key;
                using (var md5 = MD5.Create())
                    key = md5.ComputeHash(Encoding.UTF8.GetBytes(password).Concat(iv.Take(8)).ToArray());
                using (var aes = Aes.Create())
                {
                    aes.Mode = CipherMode.CBC;
                    aes.Padding = PaddingMode.PKCS7;
                    der = aes.CreateEncryptor(key, iv).TransformFinalBlock(der, 0, der.Length);
                }
                pem.Append("Proc-Type: 4,ENCRYPTED\n");
                pem.Append($"DEK-Info: AES-128-CBC,{BitConverter.ToString(iv).Replace("-", "")}\n\n");
            }
            var base64 = Convert.ToBase64String(der);
            for (var i = 0; i < base64.Length; i += 64)
                pem.Append(base64.Substring(i, Math.Min(64, base64.Length - i))).Append('\n');
            return pem.Append("-----END RSA PRIVATE KEY-----\n").ToString();
        }

        private static byte[] Der(byte tag, byte[] content)
        {
            var result = new List<byte> { tag };
            if (content.Length < 0x80)
                result.Add((byte)content.Length);
            else
            {
                var length = BitConverter.GetBytes(content.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                result.Add((byte)(0x80 | length.Length));
                result.AddRange(length);
            }
            result.AddRange(content);
            return result.ToArray();
        }
    }
}
