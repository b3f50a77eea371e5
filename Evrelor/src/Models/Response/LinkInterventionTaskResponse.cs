/*
 * One task entry of an intervention, bound by Newtonsoft.Json through numbered keys. It pairs the
 * intervention and task server ids with an IsDone int flag and its own Minute value, which is
 * separate from InterventionTaskResponse.Minute.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A task planned or done on an intervention, main sync ("lit").
    /// </summary>
    public class LinkInterventionTaskResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkInterventionServerId { get; set; }
        [JsonProperty("3")] public int FkTaskServerId { get; set; }
        [JsonProperty("4")] public int IsDone { get; set; }
        [JsonProperty("5")] public int Minute { get; set; }
        [JsonProperty("6")] public int IsActif { get; set; }
        [JsonProperty("7")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
