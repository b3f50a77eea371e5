// Stand-in for Plugin.Settings (Xam.Plugins.Settings, not served here): only the members Evrelor
// calls. Values live in settings.json in the app's data folder (another file per fileName), read at
// each get and written at each set.
using System;
using StandIns;

namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);

        string GetValueOrDefault(string key, string defaultValue, string fileName = null);

        int GetValueOrDefault(string key, int defaultValue, string fileName = null);

        long GetValueOrDefault(string key, long defaultValue, string fileName = null);

        double GetValueOrDefault(string key, double defaultValue, string fileName = null);

        DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null);

        bool AddOrUpdateValue(string key, bool value, string fileName = null);

        bool AddOrUpdateValue(string key, string value, string fileName = null);

        bool AddOrUpdateValue(string key, int value, string fileName = null);

        bool AddOrUpdateValue(string key, long value, string fileName = null);

        bool AddOrUpdateValue(string key, double value, string fileName = null);

        bool AddOrUpdateValue(string key, DateTime value, string fileName = null);

        void Remove(string key, string fileName = null);

        void Clear(string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        static readonly ISettings FileBacked = new FileSettings();

        /// <summary>
        /// Always true in this stub, while the plugin gives false on a platform for which it has no
        /// implementation.
        /// </summary>
        public static bool IsSupported => true;

        public static ISettings Current => FileBacked;
    }

    /// <summary>
    /// Settings kept as a JSON object; a null string removes the key.
    /// </summary>
    sealed class FileSettings : ISettings
    {
        static JsonFileStore Store(string fileName) =>
            new JsonFileStore(fileName == null ? "settings.json" : "settings-" + fileName + ".json");

        public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);

        public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);

        public long GetValueOrDefault(string key, long defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);

        public double GetValueOrDefault(string key, double defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);

        public DateTime GetValueOrDefault(string key, DateTime defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);

        public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Put(key, value, fileName);

        public bool AddOrUpdateValue(string key, string value, string fileName = null) => Put(key, value, fileName);

        public bool AddOrUpdateValue(string key, int value, string fileName = null) => Put(key, value, fileName);

        public bool AddOrUpdateValue(string key, long value, string fileName = null) => Put(key, value, fileName);

        public bool AddOrUpdateValue(string key, double value, string fileName = null) => Put(key, value, fileName);

        public bool AddOrUpdateValue(string key, DateTime value, string fileName = null) => Put(key, value, fileName);

        public void Remove(string key, string fileName = null) => Store(fileName).Remove(key);

        public void Clear(string fileName = null) => Store(fileName).Clear();

        static bool Put<T>(string key, T value, string fileName)
        {
            Store(fileName).Set(key, value);
            return true;
        }
    }
}
