/*
 * One contract row bound by Newtonsoft.Json through numbered keys. CodeId is numeric, ConCode is
 * the text code, and IsActif is an integer flag.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A contract, main sync ("con").
    /// </summary>
    public class ContractResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int CodeId { get; set; }
        [JsonProperty("3")] public string ConCode { get; set; }
        [JsonProperty("4")] public string Title { get; set; }
        [JsonProperty("5")] public int IsActif { get; set; }
        [JsonProperty("6")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
