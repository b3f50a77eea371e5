/*
 * One membership row linking a group's server id to a user's server id, bound by Newtonsoft.Json
 * through numbered keys. IsLeader and IsActif are integer flags, not booleans.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A user of a group's team, main sync ("grm").
    /// </summary>
    public class GroupMemberResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkCategoryServerId { get; set; }
        [JsonProperty("3")] public int FkUserServerId { get; set; }
        [JsonProperty("4")] public int IsLeader { get; set; }
        [JsonProperty("5")] public int IsActif { get; set; }
        [JsonProperty("6")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
