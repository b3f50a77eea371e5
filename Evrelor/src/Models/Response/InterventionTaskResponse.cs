/*
 * One task row bound by Newtonsoft.Json through numbered keys. Minute is an int that stays at 0
 * when the key is absent.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A task, main sync ("tsk").
    /// </summary>
    public class InterventionTaskResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Nom { get; set; }
        [JsonProperty("3")] public int Minute { get; set; }
        [JsonProperty("4")] public int IsActif { get; set; }
        [JsonProperty("5")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
