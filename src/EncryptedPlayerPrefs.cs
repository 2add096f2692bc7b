/*
 * PlayerPrefs with key and value stored encrypted: each is XORed with a fixed key and written
 * as hex. Values are kept as invariant text; a missing key gives the caller's default.
 */
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
    private static readonly byte[] kCipher = Encoding.UTF8.GetBytes("pr3fs-x0r-k3y");

    private static string Encrypt(string text)
    {
        byte[] bytes = Encoding.UTF8.GetBytes(text);
        StringBuilder hex = new StringBuilder(bytes.Length * 2);
        for (int i = 0; i < bytes.Length; i++)
        {
            hex.Append((bytes[i] ^ kCipher[i % kCipher.Length]).ToString("x2"));
        }
        return hex.ToString();
    }

    private static string Decrypt(string hex)
    {
        byte[] bytes = new byte[hex.Length / 2];
        for (int i = 0; i < bytes.Length; i++)
        {
            bytes[i] = (byte)(Convert.ToByte(hex.Substring(i * 2, 2), 16) ^ kCipher[i % kCipher.Length]);
        }
        return Encoding.UTF8.GetString(bytes);
    }

    private static void Set(string key, string value)
    {
        PlayerPrefs.SetString(Encrypt(key), Encrypt(value));
    }

    /// <summary>
    /// The stored text of the key, or null when it is absent.
    /// </summary>
    private static string Get(string key)
    {
        string storedKey = Encrypt(key);
        return PlayerPrefs.HasKey(storedKey) ? Decrypt(PlayerPrefs.GetString(storedKey)) : null;
    }

    public static void SetInt(string key, int value)
    {
        Set(key, value.ToString(CultureInfo.InvariantCulture));
    }

    public static int GetInt(string key, int defaultValue)
    {
        string value = Get(key);
        return null == value ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
    }

    public static void SetFloat(string key, float value)
    {
        Set(key, value.ToString("R", CultureInfo.InvariantCulture));
    }

    public static float GetFloat(string key, float defaultValue)
    {
        string value = Get(key);
        return null == value ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
    }

    public static void SetBool(string key, bool value)
    {
        Set(key, value ? "1" : "0");
    }

    public static bool GetBool(string key, bool defaultValue)
    {
        string value = Get(key);
        return null == value ? defaultValue : "1" == value;
    }

    public static void SetString(string key, string value)
    {
        Set(key, value);
    }

    public static string GetString(string key, string defaultValue)
    {
        string value = Get(key);
        return null == value ? defaultValue : value;
    }

    /// <summary>
    /// Stores the date as UTC ticks.
    /// </summary>
    public static void SetUtcDate(string key, DateTime value)
    {
        Set(key, value.ToUniversalTime().Ticks.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The stored UTC date, or default(DateTime) (Ticks == 0) when the key is absent.
    /// </summary>
    public static DateTime GetUtcDate(string key)
    {
        string value = Get(key);
        return null == value ? default(DateTime) : new DateTime(long.Parse(value, CultureInfo.InvariantCulture), DateTimeKind.Utc);
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
