/*
 * Describes one page of intervention group results, with paging counts and an Items array,
 * deserialized by Newtonsoft.Json from snake_case keys.
 */
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class InterventionGroupResponse
    {
        [JsonProperty("page")] public int Page { get; set; }
        [JsonProperty("limit")] public int Limit { get; set; }
        [JsonProperty("items_count")] public int ItemCount { get; set; }
        /// <summary>
        /// Stays null, not empty, when "items" is missing.
        /// </summary>
        [JsonProperty("items")] public InterventionGroupItem[] Items { get; set; }

    }

    public class InterventionGroupItem
    {
        [JsonProperty("code_id")] public int CodeId { get; set; }
        /// <summary>
        /// DoneDate and PdfLink are plain strings, so the date is not parsed.
        /// </summary>
        [JsonProperty("date_done")] public string DoneDate { get; set; }
        [JsonProperty("collaborator")] public string Collaborator { get; set; }
        [JsonProperty("pdf")] public string PdfLink { get; set; }
    }
}
