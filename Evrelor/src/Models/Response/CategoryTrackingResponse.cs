/*
 * Maps one server JSON object for a tracking category onto properties; its keys start at "0" and
 * run to "6", plus "k".
 */
using Newtonsoft.Json;
using System;

namespace Evrelor.Models.Response
{
    public class CategoryTrackingResponse
    {
        #region Properties
        /// <summary>
        /// AddDate takes key "0", so ServerId stays on "1" as in the other response models.
        /// </summary>
        [JsonProperty("0")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public int Code { get; set; }

        [JsonProperty("3")]
        public string Title { get; set; }

        [JsonProperty("4")]
        public int IsActif { get; set; }

        [JsonProperty("5")]
        public DateTime? SynchronizationDate { get; set; }

        [JsonProperty("6")]
        public int Sort { get; set; }

        [JsonProperty("k")]
        public string K { get; set; }
        #endregion

    }
}
