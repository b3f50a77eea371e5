/*
 * One link row pairing an intervention's server id with an issue's server id, bound by
 * Newtonsoft.Json through numbered keys. Unlike the equipment link, it carries no AddDate.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An issue linked to an intervention, main sync ("lii").
    /// </summary>
    public class LinkInterventionIssueResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkInterventionServerId { get; set; }
        [JsonProperty("3")] public int FkIssueServerId { get; set; }
        [JsonProperty("4")] public int IsActif { get; set; }
        [JsonProperty("5")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
