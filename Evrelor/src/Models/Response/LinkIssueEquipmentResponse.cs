/*
 * One link row pairing an issue with an equipment by their server ids, bound by Newtonsoft.Json
 * through numbered keys.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An equipment linked to an issue ("lise").
    /// </summary>
    public class LinkIssueEquipmentResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        /// <summary>
        /// Named FkEquipementServerId here, while LinkInterventionEquipmentResponse uses
        /// FkEquipmentServerId. Code that handles both must use each exact name.
        /// </summary>
        [JsonProperty("2")] public int FkEquipementServerId { get; set; }
        [JsonProperty("3")] public int FkIssueServerId { get; set; }
        [JsonProperty("4")] public int IsActif { get; set; }
        [JsonProperty("5")] public DateTime? AddDate { get; set; }
        [JsonProperty("6")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
