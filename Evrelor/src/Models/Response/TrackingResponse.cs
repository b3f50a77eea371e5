/*
 * One clock-in row bound by Newtonsoft.Json through numbered keys, tying a user to a group by
 * server ids at a nullable Date. A missing date stays null.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A clock-in of the user ("tra").
    /// </summary>
    public class TrackingResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Nonce { get; set; }
        [JsonProperty("3")] public DateTime? Date { get; set; }
        [JsonProperty("4")] public int FkUserServerId { get; set; }
        [JsonProperty("5")] public int FkCategoryServerId { get; set; }
        [JsonProperty("6")] public string Comment { get; set; }
        [JsonProperty("7")] public int IsActif { get; set; }
        [JsonProperty("8")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
