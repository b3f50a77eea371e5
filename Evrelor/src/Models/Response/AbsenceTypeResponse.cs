/*
 * Maps one server JSON object describing an absence type onto properties through numeric keys "1"
 * to "6" plus "k".
 */
using Newtonsoft.Json;
using SQLite;
using System;
namespace Evrelor.Models.Response
{
    public class AbsenceTypeResponse
    {
        #region Properties
        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public string AbsenceTypeName { get; set; }

        [JsonProperty("3")]
        public string TypeOfAbsenceType { get; set; }

        [JsonProperty("4")]
        public string Comment { get; set; }

        [JsonProperty("5")]
        public int IsActif { get; set; }

        /// <summary>
        /// Nullable, so a payload without key "6" leaves this null.
        /// </summary>
        [JsonProperty("6")]
        public DateTime? SynchronizationDate { get; set; }

        [JsonProperty("k")]
        public string K { get; set; }

        #endregion

    }
}
