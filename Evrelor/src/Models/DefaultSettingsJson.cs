/*
 * Describes the JSON shape of the default settings: each named group holds its settings in a
 * dictionary keyed by string, and each setting keeps every field as text or a list of text, with
 * the group's display label obtained by translating its name.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Xamarin.Forms.Extensions;

namespace Evrelor.Models
{
    public class DefaultSetting
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Each entry's key is the dictionary key from the JSON object; the key is not repeated
        /// inside LocalSetting.
        /// </summary>
        [JsonProperty("items")]
        public Dictionary<string, LocalSetting> Items { get; set; }

        /// <summary>
        /// The translated name, shown in the settings list.
        /// </summary>
        [JsonIgnore]
        public string Detail => TranslateExtension.GetValue(Name);
    }

    public class LocalSetting
    {
        [JsonProperty("category")]
        public string Category { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("defaultValue")]
        public string DefaultValue { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("arrange")]
        public List<string> Arrange { get; set; }

        [JsonProperty("message")]
        public string Message { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Kept as a string exactly as it appears in the JSON, so comparing it as text would put
        /// "10" before "2".
        /// </summary>
        [JsonProperty("order")]
        public string Order { get; set; }
    }
}
