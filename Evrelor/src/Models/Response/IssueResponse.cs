/*
 * One issue row bound by Newtonsoft.Json through numbered keys, linking customer, address, user
 * and branch by server id.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An issue ("iss").
    /// </summary>
    public class IssueResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int CodeId { get; set; }
        [JsonProperty("3")] public string Title { get; set; }
        [JsonProperty("4")] public string Description { get; set; }
        [JsonProperty("5")] public int FkClientServerId { get; set; }
        [JsonProperty("6")] public int FkAddressServerId { get; set; }
        [JsonProperty("7")] public int FkUserServerId { get; set; }
        [JsonProperty("8")] public int FkFilialeServerId { get; set; }
        /// <summary>
        /// Priority is a bare int with no mapping here.
        /// </summary>
        [JsonProperty("9")] public int Priority { get; set; }
        /// <summary>
        /// Only a start date is carried. IsClosed is an int flag, and no closing date arrives in
        /// this type.
        /// </summary>
        [JsonProperty("10")] public DateTime? DateStart { get; set; }
        [JsonProperty("11")] public int IsClosed { get; set; }
        [JsonProperty("12")] public int IsActif { get; set; }
        [JsonProperty("13")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
