/*
 * Holds one KeyName and CerfaValue string pair tied to an intervention through
 * FkInterventionServerId, read from server JSON via keys "1" to "6".
 */
using Newtonsoft.Json;
using SQLite;
using System;
namespace Evrelor.Models.Response
{
    public class Cerfa15497Response
    {
        #region Properties
        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public int FkInterventionServerId { get; set; }

        [JsonProperty("3")]
        public string KeyName { get; set; }

        [JsonProperty("4")]
        public string CerfaValue { get; set; }

        [JsonProperty("5")]
        public int IsActif { get; set; }

        /// <summary>
        /// Nullable, so an absent modification date stays null.
        /// </summary>
        [JsonProperty("6")]
        public DateTime? LastModifDate { get; set; }
        #endregion

    }
}
