/*
 * Holds one server row of a KeyName and CerfaValue string pair with its ServerId and two nullable
 * dates, read through numeric keys "1" to "5".
 */
using Newtonsoft.Json;
using System;
namespace Evrelor.Models.Response
{
    public class Cerfa15497NatureRResponse
    {
        #region Properties
        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public string KeyName { get; set; }

        [JsonProperty("3")]
        public string CerfaValue { get; set; }

        [JsonProperty("4")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("5")]
        public DateTime? LastModifDate { get; set; }
        #endregion
    }
}
