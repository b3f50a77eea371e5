using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-trackings: the server id of each posted clock-in.
    /// </summary>
    public class SetSyncTrackingResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        [JsonProperty("trackings")] public List<SetSyncRowResponse> ListTrackings { get; set; } = new List<SetSyncRowResponse>();
    }
}
