/*
 * Maps the set-absences reply into a success string and one row per posted absence, pairing its
 * appli_id with the server's id and code.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-absences.
    /// </summary>
    public class SetSyncAbsenceResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        /// <summary>
        /// Starts empty, so a reply without this key still gives a list to loop over.
        /// </summary>
        [JsonProperty("absences")] public List<AbsenceResponse> Absences { get; set; } = new List<AbsenceResponse>();
    }

    public class AbsenceResponse
    {
        [JsonProperty("appli_id")] public string AppId { get; set; }
        [JsonProperty("server_id")] public int ServerId { get; set; }
        [JsonProperty("code")] public string Code { get; set; }
    }
}
