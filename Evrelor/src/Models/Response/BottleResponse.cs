/*
 * Carries one bottle entry from a server JSON payload, with numeric keys "1" to "14" plus "k"
 * bound to properties by Newtonsoft.Json. The two-way split between numeric CodeNumber and text
 * Code means both keys must be present to fill both.
 */
using Newtonsoft.Json;
using SQLite;
using System;
namespace Evrelor.Models.Response
{
    public class BottleResponse
    {
        #region Properties
        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public int CodeNumber { get; set; }

        [JsonProperty("3")]
        public string Title { get; set; }

        [JsonProperty("4")]
        public string Code { get; set; }

        [JsonProperty("5")]
        public string BoType { get; set; }

        [JsonProperty("6")]
        public string Supplier { get; set; }

        [JsonProperty("7")]
        public string Fluid { get; set; }

        /// <summary>
        /// Quantity and Tare are float, so a JSON number is narrowed to single precision on read,
        /// and a missing key leaves 0.
        /// </summary>
        [JsonProperty("8")]
        public float Quantity { get; set; }

        [JsonProperty("9")]
        public float Tare { get; set; }

        /// <summary>
        /// DeliveryDate and ReturnDate are nullable, so an absent or null date stays null instead
        /// of becoming DateTime.MinValue.
        /// </summary>
        [JsonProperty("10")]
        public DateTime? DeliveryDate { get; set; }

        [JsonProperty("11")]
        public DateTime? ReturnDate { get; set; }

        [JsonProperty("12")]
        public string Comment { get; set; }

        [JsonProperty("13")]
        public DateTime? LastModif { get; set; }

        [JsonProperty("14")]
        public int IsActif { get; set; }

        [JsonProperty("k")]
        public string K { get; set; }

        #endregion      

    }
}
