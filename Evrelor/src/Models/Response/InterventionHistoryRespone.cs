/*
 * Wraps the "interventions" array, and a missing key leaves the list null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class InterventionHistoryRespone
    {
        [JsonProperty("interventions")] public List<InterventionResponse> Interventions { get; set; }
    }
}
