/*
 * One file description bound by Newtonsoft.Json through numbered keys. It holds the name, path,
 * MIME type, legend and kind as strings, with its dates and an int IsActif flag.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A file's description ("med"); FilePath is where the server keeps it, the bytes come from
    /// get-media-file.
    /// </summary>
    public class MediaResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string FileName { get; set; }
        [JsonProperty("3")] public string FilePath { get; set; }
        [JsonProperty("4")] public string FileMime { get; set; }
        [JsonProperty("5")] public string Legend { get; set; }
        [JsonProperty("6")] public string Type { get; set; }
        /// <summary>
        /// Year and Month arrive as strings, not numbers. Comparing them as text orders "10" before
        /// "9" unless the values are zero-padded.
        /// </summary>
        [JsonProperty("7")] public string Year { get; set; }
        [JsonProperty("8")] public string Month { get; set; }
        [JsonProperty("9")] public DateTime? AddDate { get; set; }
        [JsonProperty("10")] public DateTime? EditDate { get; set; }
        [JsonProperty("11")] public int IsActif { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
