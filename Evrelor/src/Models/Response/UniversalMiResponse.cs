using Newtonsoft.Json;
using System;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// Json.NET binds each property to a short numeric key from "1" to "21", plus "k", rather than
    /// to its property name, and serializing writes those same keys back out.
    /// </summary>
    public class UniversalMiResponse
    {
        [JsonProperty("1")]
        public int ServerId { get; set; }
        [JsonProperty("2")]
        public int FkModuleId { get; set; }
        [JsonProperty("3")]
        public int FkUserId { get; set; }
        [JsonProperty("4")]
        public int FkClientId { get; set; }
        [JsonProperty("5")]
        public int FkAdresseId { get; set; }
        [JsonProperty("6")]
        public int FkFilialeId { get; set; }
        [JsonProperty("7")]
        public int CodeId { get; set; }
        [JsonProperty("8")]
        public string Title { get; set; }
        [JsonProperty("9")]
        public string Comment { get; set; }
        /// <summary>
        /// Nullable dates let a JSON null deserialize instead of throwing, so all three date fields
        /// may be null.
        /// </summary>
        [JsonProperty("10")]
        public Nullable<DateTime> Date { get; set; }
        [JsonProperty("11")]
        public Nullable<DateTime> DateStart { get; set; }
        [JsonProperty("12")]
        public Nullable<DateTime> DateEnd { get; set; }
        /// <summary>
        /// Hours are kept as raw strings, so no time parsing happens here.
        /// </summary>
        [JsonProperty("13")]
        public string HourStart { get; set; }
        [JsonProperty("14")]
        public string HourEnd { get; set; }
        [JsonProperty("15")]
        public string Code { get; set; }
        /// <summary>
        /// Amount is also a string, so the text stays exactly as sent.
        /// </summary>
        [JsonProperty("16")]
        public string Amount { get; set; }
        [JsonProperty("17")]
        public string Longtitude { get; set; }
        [JsonProperty("18")]
        public string Latitude { get; set; }
        /// <summary>
        /// Flags are ints, so the value keeps whatever integer arrives.
        /// </summary>
        [JsonProperty("19")]
        public int IsFavorite { get; set; }
        [JsonProperty("20")]
        public int IsActif { get; set; }
        [JsonProperty("21")]
        public Nullable<DateTime> LastModifDate { get; set; }
        /// <summary>
        /// This key is a letter, unlike the numbered keys above.
        /// </summary>
        [JsonProperty("k")]
        public string K { get; set; }
    }
}
