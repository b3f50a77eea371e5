/*
 * Carries an intervention category read by Newtonsoft.Json from numeric keys.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class InterventionCategoryResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Title { get; set; }
        [JsonProperty("3")] public string Comment { get; set; }
        /// <summary>
        /// ColorHex holds the raw string, and no format check is made here.
        /// </summary>
        [JsonProperty("4")] public string ColorHex { get; set; }
        /// <summary>
        /// An integer, not a bool.
        /// </summary>
        [JsonProperty("5")] public int IsEnable { get; set; }
        [JsonProperty("6")] public DateTime? LastUpdate { get; set; }
    }
}
