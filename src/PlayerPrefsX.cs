/*
 * Static helpers over UnityEngine.PlayerPrefs: the int, bool and string calls pass straight
 * through, while the array calls build on one another, bool arrays going through the int-array
 * form, which is one stored string. Save only forwards to PlayerPrefs.Save.
 */
using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// PlayerPrefs with bools and arrays; bools are stored as 0 or 1, arrays as comma-separated text.
/// </summary>
public class PlayerPrefsX
{
    public static int GetInt(string key, int defaultValue = 0)
    {
        return PlayerPrefs.GetInt(key, defaultValue);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }

    public static bool GetBool(string key, bool defaultValue = false)
    {
        // Only a stored 1 reads as true; any other stored int, such as 2 or -1, reads as false.
        return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
    }

    public static void SetBool(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return PlayerPrefs.GetString(key, defaultValue);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }

    public static int[] GetIntArray(string key)
    {
        string stored = PlayerPrefs.GetString(key, string.Empty);
        // An absent key and an array saved with no entries both come back as the empty string, so
        // both give an empty array; without this check Split would give one empty piece, which
        // int.Parse cannot read.
        if (stored == string.Empty)
        {
            return new int[0];
        }
        // A stored "3,0,7" gives {3, 0, 7}; a piece that is not an integer makes int.Parse throw.
        return stored.Split(',').Select(int.Parse).ToArray();
    }

    /// <summary>
    /// Without a stored array, returns defaultSize entries of defaultValue.
    /// </summary>
    public static int[] GetIntArray(string key, int defaultValue, int defaultSize)
    {
        // A key that exists but holds an empty string gives an empty array here, not the default
        // array.
        if (!PlayerPrefs.HasKey(key))
        {
            return Enumerable.Repeat(defaultValue, defaultSize).ToArray();
        }
        return GetIntArray(key);
    }

    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetString(key, string.Join(",", values));
    }

    public static bool[] GetBoolArray(string key)
    {
        return GetIntArray(key).Select(value => value == 1).ToArray();
    }

    public static void SetBoolArray(string key, bool[] values)
    {
        SetIntArray(key, values.Select(value => value ? 1 : 0).ToArray());
    }

    public static void Save()
    {
        PlayerPrefs.Save();
    }
}
