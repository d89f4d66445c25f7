/*
 * Provides an RC4 stream cipher over strings and bytes, plus a Hash helper that returns the Base64
 * MD5 digest of UTF-8 text. String overloads UTF-8 encode the key and plaintext and Base64 encode
 * the ciphertext; string Decrypt reverses the Base64 and UTF-8 steps. Because RC4 XORs data with a
 * key-derived keystream, encryption and decryption both run the same EncryptOutput routine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;

public static class RC4
{
    public static string Hash(string input)
    {
        HashAlgorithm algorythem = new MD5CryptoServiceProvider();
        byte[] data = algorythem.ComputeHash(Encoding.UTF8.GetBytes(input));
        return Convert.ToBase64String(data);
    }

    public static string Encrypt(string key, string data)
    {
        var encoding = Encoding.UTF8;
        return Convert.ToBase64String(RC4.Encrypt(encoding.GetBytes(key), encoding.GetBytes(data)));
    }

    public static string Decrypt(string key, string data)
    {
        var encoding = Encoding.UTF8;
        return encoding.GetString(RC4.Encrypt(encoding.GetBytes(key), Convert.FromBase64String(data)));
    }

    public static byte[] Encrypt(byte[] key, byte[] data)
    {
        return EncryptOutput(key, data).ToArray();
    }

    public static byte[] Decrypt(byte[] key, byte[] data)
    {
        return EncryptOutput(key, data).ToArray();
    }

    private static byte[] EncryptInitalize(byte[] key)
    {
        var s = Enumerable.Range(0, 256)
          .Select(i => (byte)i)
          .ToArray();

        for (int i = 0, j = 0; i < 256; i++)
        {
            // Key scheduling repeats the key cyclically over 256 steps; an empty key throws
            // DivideByZeroException at the modulo.
            j = (j + key[i % key.Length] + s[i]) & 255;

            Swap(s, i, j);
        }

        return s;
    }

    private static IEnumerable<byte> EncryptOutput(byte[] key, IEnumerable<byte> data)
    {
        byte[] s = EncryptInitalize(key);

        int i = 0;
        int j = 0;

        // Select is lazy and closes over i, j and s, so the single ToArray pass in the callers
        // drives the keystream in order.
        return data.Select((b) =>
        {
            i = (i + 1) & 255;
            j = (j + s[i]) & 255;

            Swap(s, i, j);

            return (byte)(b ^ s[(s[i] + s[j]) & 255]);
        });
    }

    private static void Swap(byte[] s, int i, int j)
    {
        var c = s[i];

        s[i] = s[j];
        s[j] = c;
    }
}
