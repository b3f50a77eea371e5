// Stand-in for Xamarin.Essentials Preferences and SecureStorage (the served netstandard build throws):
// only the members Evrelor calls, kept in preferences.json / securestorage.json in the app's data folder.
using System;
using System.Threading.Tasks;
using StandIns;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Simple app preferences; a null string removes the key.
    /// </summary>
    public static class Preferences
    {
        static readonly JsonFileStore Store = new JsonFileStore("preferences.json");

        public static bool ContainsKey(string key) => Store.Contains(key);

        public static void Remove(string key) => Store.Remove(key);

        public static string Get(string key, string defaultValue) => Store.Get(key, defaultValue);

        public static bool Get(string key, bool defaultValue) => Store.Get(key, defaultValue);

        public static int Get(string key, int defaultValue) => Store.Get(key, defaultValue);

        public static long Get(string key, long defaultValue) => Store.Get(key, defaultValue);

        public static double Get(string key, double defaultValue) => Store.Get(key, defaultValue);

        public static DateTime Get(string key, DateTime defaultValue) => Store.Get(key, defaultValue);

        public static void Set(string key, string value) => Store.Set(key, value);

        public static void Set(string key, bool value) => Store.Set(key, value);

        public static void Set(string key, int value) => Store.Set(key, value);

        public static void Set(string key, long value) => Store.Set(key, value);

        public static void Set(string key, double value) => Store.Set(key, value);

        public static void Set(string key, DateTime value) => Store.Set(key, value);
    }

    /// <summary>
    /// Secret values (plain JSON here; the device's key store is not emulated).
    /// </summary>
    public static class SecureStorage
    {
        static readonly JsonFileStore Store = new JsonFileStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get<string>(key, null));

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var found = Store.Contains(key);
            Store.Remove(key);
            return found;
        }

        public static void RemoveAll() => Store.Clear();
    }
}
