// Stand-in for Android.OS (Bundle, Build, Looper, Handler): only the members Evrelor and the launcher call.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    /// <summary>A key/value bag passed between activities and saved with their state.</summary>
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public IEnumerable<string> KeySet() => _values.Keys;
        public bool ContainsKey(string key) => _values.ContainsKey(key);
        public object Get(string key) => _values.TryGetValue(key, out var v) ? v : null;
        public string GetString(string key) => Get(key) as string;
        public int GetInt(string key, int defaultValue = 0) => Get(key) is int i ? i : defaultValue;
        public bool GetBoolean(string key, bool defaultValue = false) => Get(key) is bool b ? b : defaultValue;
        public void PutString(string key, string value) => _values[key] = value;
        public void PutInt(string key, int value) => _values[key] = value;
        public void PutBoolean(string key, bool value) => _values[key] = value;
        public int[] GetIntArray(string key) => Get(key) as int[];
        public void PutIntArray(string key, int[] value) => _values[key] = value;
        /// <summary>A parcelable value (an intent in a chooser).</summary>
        internal void Put(string key, object value) => _values[key] = value;
        public void PutAll(Bundle other)
        {
            foreach (var kv in other._values)
            {
                _values[kv.Key] = kv.Value;
            }
        }
    }

    /// <summary>Android API levels the code compares against.</summary>
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        /// <summary>The device runs Android 13 (API 33), or the version EVRELOR_ANDROID names (5 to 13).</summary>
        public static class VERSION
        {
            static readonly BuildVersionCodes[] Levels =
            {
                BuildVersionCodes.Lollipop, BuildVersionCodes.M, BuildVersionCodes.N, BuildVersionCodes.O, BuildVersionCodes.P,
                BuildVersionCodes.Q, BuildVersionCodes.R, BuildVersionCodes.S, BuildVersionCodes.Tiramisu,
            };

            public static BuildVersionCodes SdkInt => Levels[Math.Max(5, Math.Min(13, int.Parse(Release))) - 5];

            public static string Release => int.TryParse(Environment.GetEnvironmentVariable("EVRELOR_ANDROID"), out var major) ? major.ToString() : "13";
        }

        public static string Manufacturer => "Evrelor";
        public static string Model => "Launcher";
    }
}
