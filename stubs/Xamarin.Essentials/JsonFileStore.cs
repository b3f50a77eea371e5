// Helper for the stand-ins of Xamarin.Essentials (Preferences, SecureStorage) and Plugin.Settings
// (not served here): a flat JSON key/value file in the app's data folder. The file is read at each
// get and written at each change, so restarts and other processes see the values.
using System;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StandIns
{
    /// <summary>
    /// One JSON object file (e.g. settings.json) under the app's data folder.
    /// </summary>
    internal sealed class JsonFileStore
    {
        static readonly object Gate = new object();

        readonly string fileName;

        public JsonFileStore(string fileName)
        {
            this.fileName = fileName;
        }

        /// <summary>
        /// The app's data folder (on Linux $XDG_DATA_HOME), read at each call.
        /// </summary>
        public static string DataFolder =>
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify);

        public string FilePath => Path.Combine(DataFolder, fileName);

        public T Get<T>(string key, T defaultValue)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            var token = Load()[key] as JValue;
            if (token == null || token.Value == null)
            {
                return defaultValue;
            }
            try
            {
                if (typeof(T) == typeof(DateTime))
                {
                    return (T)(object)ParseDate(Convert.ToString(token.Value, CultureInfo.InvariantCulture));
                }
                return (T)Convert.ChangeType(token.Value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                // A value stored with another type that does not convert reads as missing.
                return defaultValue;
            }
        }

        /// <summary>
        /// Stores the value; null removes the key.
        /// </summary>
        public void Set<T>(string key, T value)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                Remove(key);
                return;
            }
            object stored = value is DateTime date ? date.ToString("o", CultureInfo.InvariantCulture) : (object)value;
            Update(data => data[key] = new JValue(stored));
        }

        public bool Contains(string key) => key != null && Load()[key] != null;

        public void Remove(string key) => Update(data => data.Remove(key));

        public void Clear() => Update(data => data.RemoveAll());

        JObject Load()
        {
            lock (Gate)
            {
                var path = FilePath;
                if (!File.Exists(path))
                {
                    return new JObject();
                }
                try
                {
                    using (var reader = new JsonTextReader(new StringReader(File.ReadAllText(path))))
                    {
                        reader.DateParseHandling = DateParseHandling.None;
                        reader.FloatParseHandling = FloatParseHandling.Double;
                        return JToken.ReadFrom(reader) as JObject ?? new JObject();
                    }
                }
                catch (JsonException)
                {
                    // A damaged file counts as empty; the next write replaces it.
                    return new JObject();
                }
            }
        }

        void Update(Action<JObject> change)
        {
            lock (Gate)
            {
                var data = Load();
                change(data);
                var path = FilePath;
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Write a temporary file and swap it in, so a reader never sees half a file.
                var temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
                File.WriteAllText(temp, data.ToString(Formatting.Indented));
                if (File.Exists(path))
                {
                    File.Replace(temp, path, null);
                }
                else
                {
                    File.Move(temp, path);
                }
            }
        }

        /// <summary>
        /// Reads a date written with the "o" format back with the same ticks and kind; a local time
        /// keeps its clock time even if the time zone has changed since.
        /// </summary>
        static DateTime ParseDate(string text)
        {
            var date = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (date.Kind == DateTimeKind.Local)
            {
                date = DateTime.SpecifyKind(DateTimeOffset.Parse(text, CultureInfo.InvariantCulture).DateTime, DateTimeKind.Local);
            }
            return date;
        }
    }
}
