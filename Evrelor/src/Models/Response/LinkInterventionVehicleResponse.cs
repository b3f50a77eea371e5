/*
 * One link row pairing an intervention's server id with a vehicle's server id, bound by
 * Newtonsoft.Json through numbered keys. IsActif is an int flag.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A vehicle linked to an intervention, main sync ("liv").
    /// </summary>
    public class LinkInterventionVehicleResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkInterventionServerId { get; set; }
        [JsonProperty("3")] public int FkVehicleServerId { get; set; }
        [JsonProperty("4")] public int IsActif { get; set; }
        [JsonProperty("5")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
