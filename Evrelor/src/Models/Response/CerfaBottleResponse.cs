/*
 * Links one bottle, one intervention and one Cerfa15497 record by their server ids, with the fluid
 * amount taken from that link, read from JSON keys "1" to "7" plus "k".
 */
using Newtonsoft.Json;
using SQLite;
using System;
namespace Evrelor.Models.Response
{
    public class CerfaBottleResponse
    {
        #region Properties
        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public int FkInterventionServerId { get; set; }

        [JsonProperty("3")]
        public int FkBottleServerId { get; set; }

        [JsonProperty("4")]
        public int FkCerfa15497ServerId { get; set; }

        /// <summary>
        /// AmountFluid is a double while BottleResponse stores Quantity and Tare as float, so
        /// copying between them can lose precision.
        /// </summary>
        [JsonProperty("5")]
        public double AmountFluid { get; set; }

        [JsonProperty("6")]
        public DateTime? LastModif { get; set; }

        [JsonProperty("7")]
        public int IsActif { get; set; }

        [JsonProperty("k")]
        public string K { get; set; }

        #endregion

    }
}
