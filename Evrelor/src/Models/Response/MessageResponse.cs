/*
 * One message as the server sends it, bound by Newtonsoft.Json through numbered keys. Message's
 * constructor and UpdateFromResponse copy it into the local row.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A message between two users ("msg").
    /// </summary>
    public class MessageResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkUserFromServerId { get; set; }
        [JsonProperty("3")] public int FkUserToServerId { get; set; }
        [JsonProperty("4")] public string Content { get; set; }
        [JsonProperty("5")] public DateTime? AddDate { get; set; }
        [JsonProperty("6")] public int IsRead { get; set; }
        [JsonProperty("7")] public int IsActif { get; set; }
        [JsonProperty("8")] public DateTime? EditDate { get; set; }
        [JsonProperty("9")] public string Title { get; set; }
        /// <summary>
        /// Message parses K as a Guid for its Id; a K that doesn't parse gets a new random Guid
        /// instead.
        /// </summary>
        [JsonProperty("k")] public string K { get; set; }
    }
}
