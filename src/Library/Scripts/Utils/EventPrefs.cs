/*
 * Wraps ObscuredPrefs with change notification. Each Set writes the value, saves at once, then
 * calls the listeners for that key with the key. A listener added with onlyWhenChanged runs only
 * when the key was missing or held another value; the others run on every write. Bools are stored
 * as the ints 1 and 0. Listeners stay in a static dictionary until they are removed with the same
 * delegate.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine.Events;

namespace Library.Scripts.Utils
{
    public static class EventPrefs
    {
        private static readonly Dictionary<string, List<(UnityAction<string> callback, bool onlyWhenChanged)>> listeners =
            new Dictionary<string, List<(UnityAction<string> callback, bool onlyWhenChanged)>>();

        public static bool HasKey(string key)
        {
            return ObscuredPrefs.HasKey(key);
        }

        public static string GetString(string key, string defaultValue)
        {
            return ObscuredPrefs.GetString(key, defaultValue);
        }

        public static void SetString(string key, string value)
        {
            // A missing key counts as changed even when the new value equals what a default read
            // would give.
            bool changed = !HasKey(key) || GetString(key, null) != value;
            ObscuredPrefs.SetString(key, value);
            Saved(key, changed);
        }

        public static int GetInt(string key, int defaultValue)
        {
            return ObscuredPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            // Example: SetInt("k", 5) while 5 is stored runs only listeners without
            // onlyWhenChanged; when k is missing, every listener runs.
            bool changed = !HasKey(key) || GetInt(key, 0) != value;
            ObscuredPrefs.SetInt(key, value);
            Saved(key, changed);
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            // Any nonzero stored int reads as true.
            return GetInt(key, defaultValue ? 1 : 0) != 0;
        }

        public static void SetBool(string key, bool value)
        {
            SetInt(key, value ? 1 : 0);
        }

        public static void AddListener(string key, UnityAction<string> callback, bool onlyWhenChanged = false)
        {
            if (!listeners.ContainsKey(key))
            {
                listeners[key] = new List<(UnityAction<string> callback, bool onlyWhenChanged)>();
            }
            listeners[key].Add((callback, onlyWhenChanged));
        }

        public static void RemoveListener(string key, UnityAction<string> callback)
        {
            if (listeners.ContainsKey(key))
            {
                listeners[key].RemoveAll(listener => listener.callback == callback);
            }
        }

        private static void Saved(string key, bool changed)
        {
            ObscuredPrefs.Save();
            if (!listeners.ContainsKey(key))
            {
                return;
            }
            // ToArray takes a copy, so a callback may add or remove listeners for this key without
            // breaking the loop.
            foreach (var listener in listeners[key].ToArray())
            {
                if (changed || !listener.onlyWhenChanged)
                {
                    listener.callback(key);
                }
            }
        }
    }
}
