/*
 * Reads one set-sync reply that pairs a string AppId with an int ServerId and CodeId plus a Nonce,
 * using descriptive snake_case JSON keys instead of the numeric keys of the Response models.
 */
using Newtonsoft.Json;
using SQLite;
namespace Evrelor.Models.SetSync
{
    public class SetSyncUniteLinkResponse
    {
        #region Properties
        [JsonProperty("appli_id")]
        public string AppId { get; set; }

        [JsonProperty("server_id")]
        public int ServerId { get; set; }

        [JsonProperty("code_id")]
        public int CodeId { get; set; }

        [JsonProperty("nonce")]
        public string Nonce { get; set; }
        #endregion

    }
}
