/*
 * Receives one equipment category from server JSON, binding keys "0" to "5" plus "k" to its
 * properties.
 */
using Newtonsoft.Json;
using System;

namespace Evrelor.Models.Response
{
    public class EquipmentCategoryResponse
    {
        #region Properties
        [JsonProperty("0")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public string Nom { get; set; }

        [JsonProperty("3")]
        public int IsActif { get; set; }

        [JsonProperty("4")]
        public DateTime? EditDate { get; set; }

        /// <summary>
        /// Nonce is read as an opaque string under key "5"; nothing here checks or interprets it.
        /// </summary>
        [JsonProperty("5")]
        public string Nonce { get; set; }

        [JsonProperty("k")]
        public string K { get; set; }

        #endregion
    }
}
