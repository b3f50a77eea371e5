/*
 * One custom field row bound by Newtonsoft.Json through numbered keys. FieldType is a bare int
 * with no mapping here, and FkParentServerId holds a parent's server id, 0 when absent.
 */
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A custom field ("un").
    /// </summary>
    public class UniteResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Title { get; set; }
        [JsonProperty("3")] public int FieldType { get; set; }
        [JsonProperty("4")] public string LinkTableName { get; set; }
        [JsonProperty("5")] public int Position { get; set; }
        [JsonProperty("6")] public int IsActif { get; set; }
        [JsonProperty("7")] public int FkParentServerId { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
