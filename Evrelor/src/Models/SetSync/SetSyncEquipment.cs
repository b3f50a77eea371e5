/*
 * Maps the set-equipements reply (key spelled as sent) into a success string and rows pairing each
 * posted equipment's appli_id with its server id and number.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-equipements.
    /// </summary>
    public class SetSyncEquipment
    {
        [JsonProperty("success")] public string Success { get; set; }
        [JsonProperty("equipements")] public List<EquipmentResponse> Equipements { get; set; } = new List<EquipmentResponse>();
    }

    public class EquipmentResponse
    {
        [JsonProperty("appli_id")] public string AppId { get; set; }
        [JsonProperty("server_id")] public int ServerId { get; set; }
        /// <summary>
        /// code_id arrives as an int here, not as text as in SetSyncRowResponse.
        /// </summary>
        [JsonProperty("code_id")] public int CodeId { get; set; }
    }
}
