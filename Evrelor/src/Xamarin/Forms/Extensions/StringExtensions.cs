using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Xamarin.Forms.Extensions
{
    /// <summary>
    /// Extension methods the app calls on strings, collections, models and streams.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Same lookup as TranslateExtension.GetValue(key).
        /// </summary>
        public static string GetValue(this string key)
        {
            return global::Xamarin.Forms.Extensions.TranslateExtension.GetValue(key);
        }

        public static string TranslateExtension(this string key)
        {
            return global::Xamarin.Forms.Extensions.TranslateExtension.GetValue(key);
        }

        /// <summary>
        /// Contains, ignoring case and accents.
        /// </summary>
        public static bool UnSignContains(this string source, string search)
        {
            if (source == null || search == null)
            {
                return false;
            }
            return RemoveSign(source).IndexOf(RemoveSign(search), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        static string RemoveSign(string text)
        {
            var builder = new StringBuilder();
            foreach (char c in text.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                {
                    builder.Append(c);
                }
            }
            return builder.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Keeps the digits and a leading plus sign, so the dialer gets a callable number.
        /// </summary>
        public static string ValidPhoneNumber(this string phone)
        {
            if (string.IsNullOrEmpty(phone))
            {
                return string.Empty;
            }
            var trimmed = phone.Trim();
            var digits = new string(trimmed.Where(char.IsDigit).ToArray());
            return trimmed.StartsWith("+") ? "+" + digits : digits;
        }

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
        {
            return source == null ? new ObservableCollection<T>() : new ObservableCollection<T>(source);
        }

        /// <summary>
        /// Adds the items at the end, one by one, so a bound list shows each new row.
        /// </summary>
        public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        static readonly JsonSerializerSettings copySettings = new JsonSerializerSettings
        {
            ContractResolver = new AllPropertiesResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// Clones through JSON, so the copy shares no reference with the source; properties marked
        /// [JsonIgnore] (stored columns the server never sees) are copied too.
        /// </summary>
        public static T DeepCopy<T>(this T source)
        {
            if (source == null)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(source, copySettings), copySettings);
        }

        class AllPropertiesResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
        {
            protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Ignored = false;
                return property;
            }
        }

        /// <summary>
        /// Drops null values, empty strings and empty arrays or objects, and the properties named
        /// in ignoreCsv (the models' PropertyIgnore text, "IsToSync,UserId").
        /// </summary>
        public static JToken RemoveEmptyChildren(this JToken token, string ignoreCsv = null)
        {
            return RemoveEmptyChildren(token, new HashSet<string>((ignoreCsv ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)));
        }

        static JToken RemoveEmptyChildren(JToken token, HashSet<string> ignored)
        {
            if (token.Type == JTokenType.Object)
            {
                var copy = new JObject();
                foreach (var prop in token.Children<JProperty>())
                {
                    if (ignored.Contains(prop.Name))
                    {
                        continue;
                    }
                    var child = prop.Value.HasValues ? RemoveEmptyChildren(prop.Value, ignored) : prop.Value;
                    if (!IsEmpty(child))
                    {
                        copy.Add(prop.Name, child);
                    }
                }
                return copy;
            }
            if (token.Type == JTokenType.Array)
            {
                var copy = new JArray();
                foreach (var item in token.Children())
                {
                    var child = item.HasValues ? RemoveEmptyChildren(item, ignored) : item;
                    if (!IsEmpty(child))
                    {
                        copy.Add(child);
                    }
                }
                return copy;
            }
            return token;
        }

        static bool IsEmpty(JToken token)
        {
            return token.Type == JTokenType.Null
                || (token.Type == JTokenType.String && string.IsNullOrEmpty(token.ToString()))
                || ((token.Type == JTokenType.Array || token.Type == JTokenType.Object) && !token.HasValues);
        }

        public static async Task<string> ToBase64(this Stream stream)
        {
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                return Convert.ToBase64String(memory.ToArray());
            }
        }
    }

    /// <summary>
    /// Unix time conversions for the server's timestamps (seconds, UTC).
    /// </summary>
    public static class DateTimeExtension
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static double ToUnixTimestamp(this DateTime date)
        {
            return Math.Floor((date.ToUniversalTime() - Epoch).TotalSeconds);
        }

        /// <summary>
        /// False for a zero or negative timestamp; toLocal gives local time instead of UTC.
        /// </summary>
        public static bool TryParseToDateTime(double unixTime, out DateTime dateTime, bool toLocal = false)
        {
            dateTime = DateTime.MinValue;
            if (unixTime <= 0)
            {
                return false;
            }
            dateTime = Epoch.AddSeconds(unixTime);
            if (toLocal)
            {
                dateTime = dateTime.ToLocalTime();
            }
            return true;
        }
    }
}
