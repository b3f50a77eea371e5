/*
 * One choice row bound by Newtonsoft.Json through numbered keys. UniteServerId refers to its field
 * and Position gives its order, and the row carries no dates.
 */
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A choice of a custom field ("uli").
    /// </summary>
    public class UniteItemResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int UniteServerId { get; set; }
        [JsonProperty("3")] public string Value { get; set; }
        [JsonProperty("4")] public int Position { get; set; }
        [JsonProperty("5")] public int IsActif { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
