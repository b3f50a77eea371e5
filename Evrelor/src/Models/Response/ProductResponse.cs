/*
 * One catalogue product bound by Newtonsoft.Json through numbered keys. It links category,
 * supplier and branch by id and carries purchase and sale prices as separate decimals.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A product of the catalogue ("pro").
    /// </summary>
    public class ProductResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkCategorieId { get; set; }
        [JsonProperty("3")] public int CodeId { get; set; }
        [JsonProperty("4")] public int FkSupplierId { get; set; }
        [JsonProperty("5")] public int FkFilialeId { get; set; }
        [JsonProperty("6")] public string Nom { get; set; }
        [JsonProperty("7")] public string Code { get; set; }
        [JsonProperty("8")] public string CodeAlt { get; set; }
        [JsonProperty("9")] public string Comment { get; set; }
        /// <summary>
        /// PurchasePuHt, PurchasePuTtc and PurchaseTxTax arrive as three separate values, as do the
        /// three Sell ones. Nothing here computes one from the others.
        /// </summary>
        [JsonProperty("10")] public decimal PurchasePuHt { get; set; }
        [JsonProperty("11")] public decimal PurchasePuTtc { get; set; }
        [JsonProperty("12")] public decimal PurchaseTxTax { get; set; }
        [JsonProperty("13")] public decimal PurchaseCostPerc { get; set; }
        [JsonProperty("14")] public decimal SellPuHt { get; set; }
        [JsonProperty("15")] public decimal SellPuTtc { get; set; }
        [JsonProperty("16")] public decimal SellTxTax { get; set; }
        [JsonProperty("17")] public decimal Quantity { get; set; }
        /// <summary>
        /// Uses ModifDate where most rows use EditDate. Supplier is a string carried beside
        /// FkSupplierId.
        /// </summary>
        [JsonProperty("18")] public DateTime? ModifDate { get; set; }
        [JsonProperty("19")] public DateTime? AddDate { get; set; }
        [JsonProperty("20")] public int IsActif { get; set; }
        [JsonProperty("21")] public string Supplier { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
