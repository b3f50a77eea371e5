/*
 * Carries one expense product line read by Newtonsoft.Json. The key strings in the attributes, not
 * the property names, decide which JSON value fills each property, so renaming a key breaks the
 * match.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class ExpenseProductResponse
    {
        [JsonProperty("k")] public string K { get; set; }
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkExpenseId { get; set; }
        [JsonProperty("3")] public string Name { get; set; }
        /// <summary>
        /// The price, tax and quantity fields are decimal, so JSON numbers keep their exact decimal
        /// digits with no binary floating-point rounding.
        /// </summary>
        [JsonProperty("4")] public decimal PriceUnit { get; set; }
        [JsonProperty("5")] public decimal PriceUnitWithTax { get; set; }
        [JsonProperty("6")] public decimal TotalPrice { get; set; }
        [JsonProperty("7")] public decimal TotalPriceWithTax { get; set; }
        [JsonProperty("8")] public decimal RateOfTax { get; set; }
        [JsonProperty("9")] public decimal AmountOfTax { get; set; }
        [JsonProperty("10")] public decimal Qty { get; set; }
        [JsonProperty("11")] public int Position { get; set; }
        /// <summary>
        /// Stays null when the JSON value is null or the key is missing.
        /// </summary>
        [JsonProperty("12")] public DateTime? EditDate { get; set; }
        [JsonProperty("13")] public int IsActif { get; set; }
    }
}
