/*
 * One invoice or quote line bound by Newtonsoft.Json. K is listed first here, which has no effect,
 * since binding goes by key and not by position.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A line of an invoice or quote ("invl"); LineType "product", "title" or "comment".
    /// </summary>
    public class InvoiceLineResponse
    {
        [JsonProperty("k")] public string K { get; set; }
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkInvoiceServerId { get; set; }
        [JsonProperty("3")] public int FkProductServerId { get; set; }
        [JsonProperty("4")] public string Label { get; set; }
        [JsonProperty("5")] public string LineType { get; set; }
        [JsonProperty("6")] public decimal Quantity { get; set; }
        [JsonProperty("7")] public decimal PriceUnit { get; set; }
        [JsonProperty("8")] public decimal RateOfTax { get; set; }
        [JsonProperty("9")] public decimal PercentDiscount { get; set; }
        /// <summary>
        /// These amounts arrive already computed. Nothing here recomputes them from Quantity,
        /// PriceUnit, RateOfTax and PercentDiscount, so they are taken as sent.
        /// </summary>
        [JsonProperty("10")] public decimal TotalPrice { get; set; }
        [JsonProperty("11")] public decimal AmountOfTax { get; set; }
        [JsonProperty("12")] public decimal TotalDiscount { get; set; }
        [JsonProperty("13")] public decimal TotalPriceWithTax { get; set; }
        [JsonProperty("14")] public int Position { get; set; }
        [JsonProperty("15")] public int IsActif { get; set; }
        [JsonProperty("16")] public DateTime? EditDate { get; set; }
    }
}
