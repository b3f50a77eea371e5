/*
 * Maps the set-ratings reply; its RatingsResponse rows also serve the set-products reply, pairing
 * a posted row's appli_id with its server id and int number.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-ratings.
    /// </summary>
    public class SetSyncRatingsResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        [JsonProperty("ratings")] public List<RatingsResponse> ListRatings { get; set; } = new List<RatingsResponse>();
    }

    public class RatingsResponse
    {
        [JsonProperty("appli_id")] public string AppId { get; set; }
        [JsonProperty("server_id")] public int ServerId { get; set; }
        /// <summary>
        /// The JSON key is code_id although the property is named Code.
        /// </summary>
        [JsonProperty("code_id")] public int Code { get; set; }
    }
}
