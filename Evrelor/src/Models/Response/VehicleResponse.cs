/*
 * Carries one vehicle row of the main sync under digit JSON keys plus "k"; Vehicle copies these
 * fields and uses K as its Guid when it parses, else a new one.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A vehicle, main sync ("veh").
    /// </summary>
    public class VehicleResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Title { get; set; }
        [JsonProperty("3")] public int FkUserServerId { get; set; }
        [JsonProperty("4")] public int IsActif { get; set; }
        [JsonProperty("5")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
