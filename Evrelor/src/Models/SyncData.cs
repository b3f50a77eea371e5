/*
 * Carries sync payloads as JSON objects that map each key to a list of entries, each with an
 * identifier i and a field map v. FromJson and the ToJson extension share SyncDataSettings, so
 * reading and writing handle dates and metadata the same way.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Evrelor.Models
{

    public class SyncData
    {
        [JsonProperty("i")]
        public string I { get; set; }

        [JsonProperty("v")]
        public Dictionary<string, object> V { get; set; }
        public static Dictionary<string, List<SyncData>> FromJson(string json) => JsonConvert.DeserializeObject<Dictionary<string, List<SyncData>>>(json, Evrelor.Models.Converter.SyncDataSettings);
    }

    public static class Serialize
    {
        public static string ToJson(this Dictionary<string, List<Models.SyncData>> self) => JsonConvert.SerializeObject(self, Evrelor.Models.Converter.SyncDataSettings);
    }
    internal static class Converter
    {
        /// <summary>
        /// Ignore gives $-prefixed keys no special meaning, DateParseHandling.None leaves date-like
        /// strings in V as strings, and the converter writes DateTime values as ISO 8601 and reads
        /// zone-less ones as local time.
        /// </summary>
        public static readonly JsonSerializerSettings SyncDataSettings = new JsonSerializerSettings
        {

            MetadataPropertyHandling = MetadataPropertyHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
            Converters = {
                new IsoDateTimeConverter { DateTimeStyles = DateTimeStyles.AssumeLocal }
            },
        };
    }

}
