/*
 * Maps the set-issues reply into four lists of SetSyncRowResponse, for issues, their replies,
 * their equipment links and custom-field values; each starts empty, so a missing key gives no
 * null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-issues: one list per posted list, each row matched by appli_id.
    /// </summary>
    public class SetSyncIssueResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        /// <summary>
        /// Rows pair appli_id with server_id and, where given, a code.
        /// </summary>
        [JsonProperty("issues")] public List<SetSyncRowResponse> Issues { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("issue_replies")] public List<SetSyncRowResponse> IssueReplies { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("link_issue_equipments")] public List<SetSyncRowResponse> LinkIssueEquipments { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("unite_links")] public List<SetSyncRowResponse> UniteLinks { get; set; } = new List<SetSyncRowResponse>();
    }
}
