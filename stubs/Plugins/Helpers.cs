// Stand-ins for small third-party helper scripts (CustomPlayerPrefs, StringCipher, DisplayMetricsAndroid,
// AspectRatioEnforcer): written from the game's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

// String preferences kept in memory and written to a file under Application.persistentDataPath on Flush.
public static class CustomPlayerPrefs
{
    const string FileName = "CustomPlayerPrefs.json";
    static Dictionary<string, string> s_Values;

    static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

    public static void SetString(string key, string value)
    {
        Load();
        s_Values[key] = value;
    }

    public static void Flush()
    {
        Load();
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(s_Values));
    }

    // The values written by an earlier Flush are read back once, so a Flush keeps them.
    static void Load()
    {
        if (s_Values != null)
            return;
        s_Values = new Dictionary<string, string>();
        try
        {
            if (File.Exists(FilePath))
                s_Values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? s_Values;
        }
        catch (JsonException)
        {
        }
    }
}

// Encrypts text with a pass phrase: AES-256-CBC with key and IV derived from the pass phrase (PBKDF2),
// output in base64. The same text and pass phrase always give the same result; a change in either
// changes it.
public static class StringCipher
{
    static readonly byte[] Salt = Encoding.UTF8.GetBytes("StringCipher.Encrypt salt");

    public static string Encrypt(string plainText, string passPhrase)
    {
        byte[] material = Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(passPhrase ?? string.Empty), Salt, 1000, HashAlgorithmName.SHA256, 48);
        using (Aes aes = Aes.Create())
        {
            aes.Key = material.AsSpan(0, 32).ToArray();
            byte[] iv = material.AsSpan(32, 16).ToArray();
            byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(plainText ?? string.Empty), iv, PaddingMode.PKCS7);
            return Convert.ToBase64String(cipher);
        }
    }
}

// The display figures the Android plugin reads from the device; on this desktop they come from Screen.
public static class DisplayMetricsAndroid
{
    public static int DensityDPI { get { return (int)Screen.dpi; } }
    public static int WidthPixels { get { return Screen.width; } }
}

// Fits a camera's viewport to a wanted aspect ratio with bars (top and bottom when the wanted ratio is
// wider than the screen, left and right when it is narrower); Restore gives it the whole screen back.
public static class AspectRatioEnforcer
{
    public static Camera cam;
    public static bool _landscapeModeOnly;
    public static float wantedAspectRatio;

    public static void SetCamera()
    {
        if (cam == null || wantedAspectRatio <= 0f || Screen.width <= 0 || Screen.height <= 0)
            return;
        float w = Screen.width, h = Screen.height;
        // A landscape-only game measures a portrait screen as if turned sideways.
        float screenAspect = (_landscapeModeOnly && h > w) ? h / w : w / h;
        float heightShare = screenAspect / wantedAspectRatio;
        if (heightShare < 1f)
            cam.rect = new Rect(0f, (1f - heightShare) * 0.5f, 1f, heightShare);
        else
        {
            float widthShare = 1f / heightShare;
            cam.rect = new Rect((1f - widthShare) * 0.5f, 0f, widthShare, 1f);
        }
    }

    public static void Restore()
    {
        if (cam != null)
            cam.rect = new Rect(0f, 0f, 1f, 1f);
    }
}
