/*
 * Holds one record keyed in JSON by the numeric strings "1" to "18" plus "k", which
 * Newtonsoft.Json maps onto named properties so callers never use the numeric keys. The Has, On
 * and Is flags are ints, so they hold whatever number the JSON sends.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class UniversalMgResponse
    {
		[JsonProperty("1")]
		public int ServerId { get; set; }
		[JsonProperty("2")]
        public int CodeId { get; set; }
		[JsonProperty("3")]
        public string Title { get; set; }
        [JsonProperty("4")]
        public int HasUser { get; set; }
        [JsonProperty("5")]
        public int HasClient { get; set; }
        [JsonProperty("6")]
        public int HasPortailClient { get; set; }
        [JsonProperty("7")]
        public int HasDate { get; set; }
        [JsonProperty("8")]
        public int HasPeriod { get; set; }
        [JsonProperty("9")]
        public int HasLocation { get; set; }
        [JsonProperty("10")]
        public int HasPublicPage { get; set; }
        [JsonProperty("11")]
        public int HasRss { get; set; }
        [JsonProperty("12")]
        public int HasICal { get; set; }
        [JsonProperty("13")]
        public int OnPlanning { get; set; }
        [JsonProperty("14")]
        public int OnMap { get; set; }
        [JsonProperty("15")]
        public string Comment { get; set; }
		[JsonProperty("16")]
		public int IsFavorite { get; set; }
		/// <summary>
		/// Nullable, so a JSON null or a missing "17" key leaves it null rather than
		/// DateTime.MinValue.
		/// </summary>
		[JsonProperty("17")]
		public DateTime? LastModifDate { get; set; }
		[JsonProperty("18")]
		public int IsActif { get; set; }
		[JsonProperty("k")]
		public string K { get; set; }
    }
}
