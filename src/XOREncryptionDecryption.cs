using System;
using System.Text;

namespace DRAVATROGames.Daleel
{
    /// <summary>
    /// XORs the text's bytes with the password's and keeps the result as Base64, so a PlayerPrefs
    /// string can hold it. A string that doesn't decode gives an empty result.
    /// </summary>
    public static class XOREncryptionDecryption
    {
        public static string Encode(string data, string key)
        {
            return Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(data), key));
        }

        public static string Decode(string data, string key)
        {
            try
            {
                return Encoding.UTF8.GetString(Xor(Convert.FromBase64String(data), key));
            }
            catch (FormatException)
            {
                return string.Empty;
            }
        }

        private static byte[] Xor(byte[] bytes, string key)
        {
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            for (int i = 0; i < bytes.Length && keyBytes.Length > 0; i++)
            {
                bytes[i] ^= keyBytes[i % keyBytes.Length];
            }
            return bytes;
        }
    }
}
