/*
 * Encodes and decodes text with a password through the imported helper; decoding substitutes the
 * caller's fallback when the decoded text is empty.
 */
using DRAVATROGames.Daleel;
using UnityEngine;

public class Cryp
{
    public static string Encrypt(string data, string password)
    {
        return XOREncryptionDecryption.Encode(data, password);        
    }

    public static string Decrypt(string data, string password, string defaut)
    {
        string result = XOREncryptionDecryption.Decode(data, password);

        if (result != string.Empty)
            return result;

        return defaut;
    }
}
