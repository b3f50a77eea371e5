using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-messages: the messages and their files, each row matched by appli_id.
    /// </summary>
    public class SetSyncMessageResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        [JsonProperty("messages")] public List<SetSyncRowResponse> Messages { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("medias")] public List<SetSyncRowResponse> Medias { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("media_links")] public List<SetSyncRowResponse> MediaLinks { get; set; } = new List<SetSyncRowResponse>();
    }
}
