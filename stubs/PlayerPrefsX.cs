// Stand-in for PlayerPrefsX, the array and bool helper: it keeps them in PlayerPrefs.
using UnityEngine;

public static class PlayerPrefsX
{
    /// <summary>The saved array, or size entries of defaultValue when none is saved.</summary>
    public static int[] GetIntArray(string key, int defaultValue, int size)
    {
        string saved = PlayerPrefs.GetString(key, null);
        int[] result = new int[size];
        string[] parts = saved == null ? new string[0] : saved.Split(',');
        for (int i = 0; i < size; i++) result[i] = i < parts.Length && int.TryParse(parts[i], out int v) ? v : defaultValue;
        return result;
    }

    public static void SetIntArray(string key, int[] values) { PlayerPrefs.SetString(key, string.Join(",", values)); }

    public static bool GetBool(string key, bool defaultValue) { return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1; }

    public static void SetBool(string key, bool value) { PlayerPrefs.SetInt(key, value ? 1 : 0); }
}
