/*
 * One reply on an issue, bound by Newtonsoft.Json through numbered keys. OwnerName arrives as text
 * beside FkUserServerId, so the author's name is available without looking the user up.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A reply on an issue ("isr").
    /// </summary>
    public class IssueReplyResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkIssueServerId { get; set; }
        [JsonProperty("3")] public int FkUserServerId { get; set; }
        [JsonProperty("4")] public string OwnerName { get; set; }
        [JsonProperty("5")] public string Message { get; set; }
        /// <summary>
        /// IsInternalUser is a bool, while IsActif in this same type is an int.
        /// </summary>
        [JsonProperty("6")] public bool IsInternalUser { get; set; }
        [JsonProperty("7")] public DateTime? AddDate { get; set; }
        [JsonProperty("8")] public int IsActif { get; set; }
        [JsonProperty("9")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
