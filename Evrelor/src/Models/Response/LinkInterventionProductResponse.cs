/*
 * One product line of an intervention, bound by Newtonsoft.Json through numbered keys. It carries
 * its own PriceUnit and RateOfTax beside the product id, so the price read here need not match the
 * product's catalogue price.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A product used on an intervention, main sync ("lip").
    /// </summary>
    public class LinkInterventionProductResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkInterventionServerId { get; set; }
        [JsonProperty("3")] public int FkProductServerId { get; set; }
        [JsonProperty("4")] public decimal Quantity { get; set; }
        /// <summary>
        /// Free text; null when the key is absent.
        /// </summary>
        [JsonProperty("5")] public string MoreInfo { get; set; }
        [JsonProperty("6")] public decimal PriceUnit { get; set; }
        [JsonProperty("7")] public decimal RateOfTax { get; set; }
        [JsonProperty("8")] public int IsActif { get; set; }
        [JsonProperty("9")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
