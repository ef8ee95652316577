// Stand-in for Stan's Assets iOS Native Pro, iCloud key-value store (SA.iOS.Foundation, SA.Foundation.Events): the
// "cloud" is a JSON file (StandInSettings.CloudFile), so two installs pointed at one file share it. Values are kept as
// strings, as ISN does (bytes as Base64). No other device pushes changes here, so the change notification never fires.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIns;

namespace SA.Foundation.Events
{
    public class SA_Event<T>
    {
        Action<T> listeners;

        public void AddListener(Action<T> listener)
        {
            listeners += listener;
        }

        public void RemoveListener(Action<T> listener)
        {
            listeners -= listener;
        }
    }
}

namespace SA.iOS.Foundation
{
    using SA.Foundation.Events;

    public static class ISN_NSUbiquitousKeyValueStore
    {
        public static SA_Event<ISN_NSStoreDidChangeExternallyNotification> StoreDidChangeExternallyNotification { get; }
            = new SA_Event<ISN_NSStoreDidChangeExternallyNotification>();

        static Dictionary<string, string> Load()
        {
            return File.Exists(StandInSettings.CloudFile)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StandInSettings.CloudFile))
                : new Dictionary<string, string>();
        }

        /// <summary>
        /// Each write reads the whole file and writes it back at once, so another install sharing
        /// the file sees the change straight away. iCloud itself keeps changes locally and uploads
        /// them later.
        /// </summary>
        static void Set(string key, string value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllText(StandInSettings.CloudFile, JsonSerializer.Serialize(values));
        }

        public static bool Synchronize()
        {
            try
            {
                File.WriteAllText(StandInSettings.CloudFile, JsonSerializer.Serialize(Load()));
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                return false;
            }
        }

        public static ISN_NSKeyValueObject KeyValueStoreObjectForKey(string key)
        {
            return Load().TryGetValue(key, out string value) ? new ISN_NSKeyValueObject(key, value) : null;
        }

        public static void SetBytes(string key, byte[] value)
        {
            Set(key, Convert.ToBase64String(value));
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString());
        }
    }

    public class ISN_NSKeyValueObject
    {
        public ISN_NSKeyValueObject(string key, string value)
        {
            Key = key;
            StringValue = value;
        }

        public string Key { get; }
        public string StringValue { get; }

        public int IntValue
        {
            get { return Convert.ToInt32(StringValue); }
        }

        public byte[] BytesArrayValue
        {
            get { return Convert.FromBase64String(StringValue); }
        }
    }

    public enum ISN_NSStoreDidChangeExternallyReason
    {
    }

    public class ISN_NSStoreDidChangeExternallyNotification
    {
        public ISN_NSStoreDidChangeExternallyReason Reason { get; }
        public List<ISN_NSKeyValueObject> UpdatedData { get; } = new List<ISN_NSKeyValueObject>();
    }
}
