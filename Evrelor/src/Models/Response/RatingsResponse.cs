/*
 * One rating row bound by Newtonsoft.Json through numbered keys. It refers to its intervention by
 * FkInterventionId and uses ModifOn for its change date.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// The customer's rating of an intervention ("is").
    /// </summary>
    public class RatingsResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkInterventionId { get; set; }
        /// <summary>
        /// Rating is a bare int; no range is checked here.
        /// </summary>
        [JsonProperty("3")] public int Rating { get; set; }
        [JsonProperty("4")] public string Comment { get; set; }
        [JsonProperty("5")] public string Nonce { get; set; }
        [JsonProperty("6")] public int CodeId { get; set; }
        [JsonProperty("7")] public DateTime? ModifOn { get; set; }
        [JsonProperty("8")] public int IsActif { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
