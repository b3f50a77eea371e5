/*
 * Carries an expense header read by Newtonsoft.Json, with each property bound to the short key in
 * its attribute. Changing a key string stops that value from being read.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{

    public class ExpenseResponse
    {
        [JsonProperty("k")] public string K { get; set; }
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Code { get; set; }
        [JsonProperty("3")] public int FKUserId { get; set; }
        [JsonProperty("4")] public int FkCategoryServerId { get; set; }
        [JsonProperty("5")] public int StatusIndex { get; set; }
        /// <summary>
        /// ExDate and EditDate stay null when their key is missing or holds null.
        /// </summary>
        [JsonProperty("6")] public DateTime? ExDate { get; set; }
        /// <summary>
        /// The three Cache amounts are stored as sent. This class does not recompute them.
        /// </summary>
        [JsonProperty("7")] public decimal CachePrice { get; set; }
        [JsonProperty("8")] public decimal CacheAmountOfTax { get; set; }
        [JsonProperty("9")] public decimal CachePriceWithTax { get; set; }
        [JsonProperty("10")] public string Comment { get; set; }
        [JsonProperty("11")] public DateTime? EditDate { get; set; }
        [JsonProperty("12")] public int IsActif { get; set; }
    }
}
