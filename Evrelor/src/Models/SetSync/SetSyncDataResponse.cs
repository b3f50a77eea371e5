/*
 * Maps the set-data reply into one list per kind of posted row: customers, addresses,
 * interventions and their equipment, product, vehicle and task links, cerfa sheets, values and
 * bottles, media, media links and custom-field values. Every list holds SetSyncRowResponse rows,
 * each tying the appli_id of a posted row to the server_id it was given and, where given, a code.
 * The same row type also serves the invoice, issue, message and tracking replies, so rows of any
 * of them are matched to local rows by appli_id in one way.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-data: one list per posted list, each row matched by appli_id.
    /// </summary>
    public class SetSyncDataResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        /// <summary>
        /// Each list starts empty, so a key missing from the reply leaves an empty list, not null.
        /// </summary>
        [JsonProperty("clients")] public List<SetSyncRowResponse> Clients { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("addresses")] public List<SetSyncRowResponse> Addresses { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("interventions")] public List<SetSyncRowResponse> Interventions { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("link_intervention_equipments")] public List<SetSyncRowResponse> LinkInterventionEquipments { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("link_intervention_products")] public List<SetSyncRowResponse> LinkInterventionProducts { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("link_intervention_vehicles")] public List<SetSyncRowResponse> LinkInterventionVehicles { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("link_intervention_tasks")] public List<SetSyncRowResponse> LinkInterventionTasks { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("cerfa15497_sheets")] public List<SetSyncRowResponse> Cerfa15497Sheets { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("cerfa15497_values")] public List<SetSyncRowResponse> Cerfa15497Values { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("cerfa_bottles")] public List<SetSyncRowResponse> CerfaBottles { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("medias")] public List<SetSyncRowResponse> Medias { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("media_links")] public List<SetSyncRowResponse> MediaLinks { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("unite_links")] public List<SetSyncRowResponse> UniteLinks { get; set; } = new List<SetSyncRowResponse>();
    }

    /// <summary>
    /// The server id (and number, for rows that have one) given to a posted row.
    /// </summary>
    public class SetSyncRowResponse
    {
        /// <summary>
        /// AppId is a string, so matching it to a local Guid needs a parse or a string comparison.
        /// </summary>
        [JsonProperty("appli_id")] public string AppId { get; set; }
        [JsonProperty("server_id")] public int ServerId { get; set; }
        /// <summary>
        /// Code is text here, while the equipment and ratings replies carry an int code_id.
        /// </summary>
        [JsonProperty("code")] public string Code { get; set; }
    }
}
