using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A branch of the company, main sync ("fil").
    /// </summary>
    public class FilialeResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Nom { get; set; }
        [JsonProperty("3")] public int IsActif { get; set; }
        [JsonProperty("4")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
