/*
 * Carries an FkEquipmentId and FKGammeId pair with dates, read by Newtonsoft.Json. FKGammeId is a
 * string, while FkEquipmentId is an int.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class LinkEquipmentGammeResponse
    {
        [JsonProperty("1")] public int FkEquipmentId { get; set; }
        [JsonProperty("2")] public string FKGammeId { get; set; }
        [JsonProperty("3")] public DateTime? AddedDate { get; set; }
        [JsonProperty("4")] public DateTime? LastModifDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }

    }
}
