/*
 * One intervention group row, bound by Newtonsoft.Json through the numbered keys. ClientId and
 * AddressId carry server ids, and IsClosed and IsActif arrive as integers, not booleans.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An intervention group (contract), main sync ("cat").
    /// </summary>
    public class CategoryResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Title { get; set; }
        [JsonProperty("3")] public int ClientId { get; set; }
        [JsonProperty("4")] public int AddressId { get; set; }
        [JsonProperty("5")] public int IsClosed { get; set; }
        /// <summary>
        /// A missing or null date stays null here rather than becoming DateTime.MinValue.
        /// </summary>
        [JsonProperty("6")] public DateTime? StartDate { get; set; }
        [JsonProperty("7")] public DateTime? EndDate { get; set; }
        [JsonProperty("8")] public string ContactName { get; set; }
        [JsonProperty("9")] public string ContactPhone { get; set; }
        [JsonProperty("10")] public string ContactEmail { get; set; }
        [JsonProperty("11")] public string Comment { get; set; }
        [JsonProperty("12")] public int IsActif { get; set; }
        [JsonProperty("13")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
