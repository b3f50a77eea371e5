/*
 * Maps one server JSON object with a Code, Nom and Comment onto properties through keys "0" to "6"
 * plus "k".
 */
using Newtonsoft.Json;
using System;
namespace Evrelor.Models.Response
{
    public class CheminResponse
    {
        #region Properties
        /// <summary>
        /// AddDate uses key "0", leaving ServerId on "1" as in the other models.
        /// </summary>
        [JsonProperty("0")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public int Code { get; set; }

        [JsonProperty("3")]
        public string Nom { get; set; }

        [JsonProperty("4")]
        public string Comment { get; set; }

        [JsonProperty("5")]
        public int IsActif { get; set; }

        [JsonProperty("6")]
        public DateTime? SynchronizationDate { get; set; }

        [JsonProperty("k")]
        public string K { get; set; }

        #endregion

    }
}
