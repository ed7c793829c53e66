// Stand-in for the community PlayerPrefsX helper: bools and int arrays kept in UnityEngine.PlayerPrefs.
using System;
using System.Globalization;
using UnityEngine;

public static class PlayerPrefsX
{
    public static bool GetBool(string key)
    {
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    // The array is kept as one string of comma-separated numbers; a missing key reads as empty.
    public static int[] GetIntArray(string key)
    {
        string saved = PlayerPrefs.GetString(key);
        if (string.IsNullOrEmpty(saved))
            return new int[0];
        return Array.ConvertAll(saved.Split(','), s => int.Parse(s, CultureInfo.InvariantCulture));
    }

    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", Array.ConvertAll(values, v => v.ToString(CultureInfo.InvariantCulture))));
    }
}
