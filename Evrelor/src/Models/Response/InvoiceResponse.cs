/*
 * One invoice or quote header bound by Newtonsoft.Json through numbered keys. The same shape
 * serves both, told apart by IsQuote. It links a customer, two addresses, an intervention and a
 * user by server id.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An invoice or a quote ("inv"; IsQuote 1 for a quote).
    /// </summary>
    public class InvoiceResponse
    {
        [JsonProperty("k")] public string K { get; set; }
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int CodeId { get; set; }
        [JsonProperty("3")] public string InvoiceNumber { get; set; }
        [JsonProperty("4")] public int IsQuote { get; set; }
        [JsonProperty("5")] public int FkClientServerId { get; set; }
        [JsonProperty("6")] public int FkAddressServerId { get; set; }
        [JsonProperty("7")] public int FkInterventionAddressServerId { get; set; }
        [JsonProperty("8")] public int FkInterventionServerId { get; set; }
        [JsonProperty("9")] public int FkUserServerId { get; set; }
        [JsonProperty("10")] public DateTime? IDate { get; set; }
        /// <summary>
        /// StatusNumber is a bare int; this type holds no mapping of its values.
        /// </summary>
        [JsonProperty("11")] public int StatusNumber { get; set; }
        /// <summary>
        /// The three Cache amounts arrive precomputed as decimals; nothing here derives them from
        /// InvoiceLineResponse rows.
        /// </summary>
        [JsonProperty("12")] public decimal CachePtHt { get; set; }
        [JsonProperty("13")] public decimal CacheAmountOfTax { get; set; }
        [JsonProperty("14")] public decimal CacheTotalToPay { get; set; }
        [JsonProperty("15")] public string Comment { get; set; }
        [JsonProperty("16")] public int IsActif { get; set; }
        [JsonProperty("17")] public DateTime? EditDate { get; set; }
    }
}
