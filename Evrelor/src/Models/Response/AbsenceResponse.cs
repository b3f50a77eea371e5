/*
 * Holds one absence record as read from a server JSON payload, with Newtonsoft.Json binding each
 * property to a short numeric key from "1" to "16" plus "k" rather than to the property name.
 * Renaming a property is harmless, but changing a key string makes that value stop binding.
 */
using Newtonsoft.Json;
using SQLite;
using System;
namespace Evrelor.Models.Response
{
    public class AbsenceResponse
    {
        #region Properties
        [JsonProperty("1")]
        public int ServerId { get; set; }

        [JsonProperty("2")]
        public int FKUserId { get; set; }

        [JsonProperty("3")]
        public int AbsenceServerId { get; set; }

        [JsonProperty("4")]
        public int Code { get; set; }

        [JsonProperty("5")]
        public int Status { get; set; }

        [JsonProperty("6")]
        public int InHour { get; set; }

        [JsonProperty("7")]
        public int StartDateType { get; set; }

        /// <summary>
        /// StartDate, StartHour, EndDate and EndHour are plain strings, so their text is kept
        /// exactly as sent and nothing here parses or checks it.
        /// </summary>
        [JsonProperty("8")]
        public string StartDate { get; set; }

        [JsonProperty("9")]
        public string StartHour { get; set; }  

        [JsonProperty("10")]
        public int EndDateType { get; set; }

        [JsonProperty("11")]
        public string EndDate { get; set; }

        [JsonProperty("12")]
        public string EndHour { get; set; }

        [JsonProperty("13")]
        public string Comment { get; set; }

        [JsonProperty("14")]
        public int IsActif { get; set; }

        /// <summary>
        /// Nullable, so a missing or null value gives null rather than DateTime.MinValue; ints
        /// absent from the payload are left at 0.
        /// </summary>
        [JsonProperty("15")]
        public DateTime? SynchronizationDate { get; set; }

        [JsonProperty("16")]
        public int FromRequest { get; set; }

        [JsonProperty("k")]
        public string K { get; set; }

        #endregion

    }
}
