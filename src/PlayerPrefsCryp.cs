/*
 * Stores int, long, float and string values in PlayerPrefs as strings run through Cryp.Encrypt
 * with a caller-given password, and reads them back through Cryp.Decrypt. Numeric values are also
 * kept in per-type static dictionaries keyed by name. Each successful Set writes to its cache, and
 * each Get answers from the cache before touching PlayerPrefs. Strings are not cached, so they are
 * decrypted on every read. ClearCache makes the next numeric Get read and decrypt the stored value
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerPrefsCryp
{
    /// <summary>
    /// The numeric caches are separate, so one name can hold different cached values per type,
    /// while all types share one PlayerPrefs key space.
    /// </summary>
    private static Dictionary<string, int> intCache = new Dictionary<string, int>();
    private static Dictionary<string, float> floatCache = new Dictionary<string, float>();
    private static Dictionary<string, string> stringCache = new Dictionary<string, string>();
    private static Dictionary<string, long> longCache = new Dictionary<string, long>();
    /// <summary>
    /// Needed after PlayerPrefs change outside this class, for example through
    /// PlayerPrefs.DeleteKey, since the cached values would otherwise keep being returned.
    /// </summary>
    public static void ClearCache()
    {
        intCache.Clear();
        floatCache.Clear();
        stringCache.Clear();
        longCache.Clear();
    }
    public static bool SetLong(string name, long value, string password)
    {
        try
        {
            string v = value.ToString();
            string text = Cryp.Encrypt(v, password);
            // The cache is updated only after the write succeeds; if encryption or the write
            // throws, the method returns false and the cache keeps its old value.
            PlayerPrefs.SetString(name, text);
            if (longCache.ContainsKey(name))
            {
                longCache[name] = value;
            }
            else
            {
                longCache.Add(name, value);
            }
        }
        catch
        {
            return false;
        }
        return true;
    }
    public static long GetLong(string name, long defaultValue, string password)
    {
        string v = defaultValue.ToString();
        // A cache hit returns without decrypting, so the password argument is not checked for
        // names cached since the last ClearCache.
        if (longCache.ContainsKey(name))
        {
            return longCache[name];
        }
        if (PlayerPrefs.HasKey(name))
        {
            try
            {
                string text = PlayerPrefs.GetString(name, v);
                string decrypted = Cryp.Decrypt(text, password, v);
                long value = defaultValue;
                // When parsing fails nothing is cached and the default is returned, so every later
                // call decrypts again.
                if (long.TryParse(decrypted, out value))
                {
                    // Add cannot meet a duplicate here because the key was found absent at the top
                    // of the method.
                    longCache.Add(name, value);
                    return value;
                }
            }
            catch
            {
                return defaultValue;
            }
        }
        return defaultValue;
    }
    public static bool SetInt(string name, int value, string password)
    {
        try
        {
            string v = value.ToString();
            string text = Cryp.Encrypt(v, password);
            PlayerPrefs.SetString(name, text);
            if (intCache.ContainsKey(name))
            {
                intCache[name] = value;
            }
            else
            {
                intCache.Add(name, value);
            }
        }
        catch
        {
            return false;
        }
        return true;
    }
    public static int GetInt(string name, int defaultValue, string password)
    {
        string v = defaultValue.ToString();
        if (intCache.ContainsKey(name))
        {
            return intCache[name];
        }
        if (PlayerPrefs.HasKey(name))
        {
            try
            {
                string text = PlayerPrefs.GetString(name, v);
                string decrypted = Cryp.Decrypt(text, password, v);
                int value = defaultValue;
                // int.TryParse rejects values outside the int range: a key written by SetLong with
                // 3000000000 decrypts but fails here and yields the default.
                if (int.TryParse(decrypted, out value))
                {
                    intCache.Add(name, value);
                    return value;
                }
            }
            catch
            {
                return defaultValue;
            }
        }
        return defaultValue;
    }
    public static bool SetFloat(string name, float value, string password)
    {
        try
        {
            // The value is written with the current culture's format, and GetFloat parses with the
            // current culture too, without thousands separators. A value saved under one culture
            // may fail to parse under another and fall back to the default.
            string v = value.ToString();
            string text = Cryp.Encrypt(v, password);
            PlayerPrefs.SetString(name, text);
            if (floatCache.ContainsKey(name))
            {
                floatCache[name] = value;
            }
            else
            {
                floatCache.Add(name, value);
            }
        }
        catch
        {
            return false;
        }
        return true;
    }
    public static float GetFloat(string name, float defaultValue, string password)
    {
        if (floatCache.ContainsKey(name))
        {
            return floatCache[name];
        }
        string v = defaultValue.ToString();
        if (PlayerPrefs.HasKey(name))
        {
            try
            {
                string text = PlayerPrefs.GetString(name, v);
                string decrypted = Cryp.Decrypt(text, password, v);
                float value = defaultValue;
                if (float.TryParse(decrypted, System.Globalization.NumberStyles.Float, null, out value))
                {
                    floatCache.Add(name, value);
                    return value;
                }
            }
            catch
            {
                return defaultValue;
            }
        }
        return defaultValue;
    }
    public static bool SetString(string name, string value, string password)
    {
        try
        {
            string encrypted = Cryp.Encrypt(value, password);
            PlayerPrefs.SetString(name, encrypted);
        }
        catch
        {
            return false;
        }
        return true;
    }
    public static string GetString(string name, string defaultValue, string password)
    {
        if (PlayerPrefs.HasKey(name))
        {
            try
            {
                string text = PlayerPrefs.GetString(name, defaultValue);
                // Whatever Decrypt returns is passed back unchecked; only an exception falls back
                // to defaultValue.
                return Cryp.Decrypt(text, password, defaultValue);
            }
            catch
            {
                return defaultValue;
            }
        }
        return defaultValue;
    }
}
