/*
 * Has the same four snake_case JSON keys as SetSyncUniteLinkResponse, so one payload shape fits
 * both types.
 */
using Newtonsoft.Json;
using SQLite;
namespace Evrelor.Models.SetSync
{
    public class SetSyncUserResponse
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
