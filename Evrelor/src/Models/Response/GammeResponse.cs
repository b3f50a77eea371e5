/*
 * Carries a GammeResponse record read by Newtonsoft.Json, with properties bound to numeric keys
 * and "k".
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class GammeResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int CodeId { get; set; }
        [JsonProperty("3")] public string Title { get; set; }
        [JsonProperty("4")] public string Code { get; set; }
        /// <summary>
        /// Hour and Minute arrive as strings, so a caller must parse them before doing any
        /// arithmetic.
        /// </summary>
        [JsonProperty("5")] public string Hour { get; set; }
        [JsonProperty("6")] public string Minute { get; set; }
        [JsonProperty("7")] public string RecurrencePeriodicite { get; set; }
        [JsonProperty("8")] public string RecurrenceRepeat { get; set; }
        [JsonProperty("9")] public string Comment { get; set; }
        [JsonProperty("10")] public DateTime? AddedDate { get; set; }
        [JsonProperty("11")] public DateTime? LastModifDate { get; set; }
        /// <summary>
        /// Declared last here, but Newtonsoft.Json matches properties by key name, so the order of
        /// members in the class has no effect.
        /// </summary>
        [JsonProperty("k")] public string K { get; set; }
    }
}
