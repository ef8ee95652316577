// Stand-in for Code Stage Anti-Cheat Toolkit's ObscuredPrefs: an encrypted PlayerPrefs in the real toolkit; here
// plain PlayerPrefs entries under keys with a prefix of their own, so the two stores never collide.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        const string Prefix = "ObscuredPrefs.";

        public static void SetNewCryptoKey(string newKey)
        {
        }

        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => PlayerPrefs.GetInt(Prefix + key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(Prefix + key, value);

        public static float GetFloat(string key, float defaultValue) => PlayerPrefs.GetFloat(Prefix + key, defaultValue);
        public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(Prefix + key, value);

        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => PlayerPrefs.GetString(Prefix + key, defaultValue);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(Prefix + key, value);

        // PlayerPrefs holds no long: kept as its decimal text.
        public static long GetLong(string key, long defaultValue)
        {
            return HasKey(key) ? long.Parse(PlayerPrefs.GetString(Prefix + key), CultureInfo.InvariantCulture) : defaultValue;
        }

        public static void SetLong(string key, long value)
        {
            PlayerPrefs.SetString(Prefix + key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static bool HasKey(string key) => PlayerPrefs.HasKey(Prefix + key);
        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(Prefix + key);
        public static void Save() => PlayerPrefs.Save();
    }
}
