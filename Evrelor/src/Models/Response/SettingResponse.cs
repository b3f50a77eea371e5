using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A workspace setting, main sync ("set"); UserId 0 = for every user.
    /// </summary>
    public class SettingResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Name { get; set; }
        [JsonProperty("3")] public string Value { get; set; }
        [JsonProperty("4")] public int UserId { get; set; }
        [JsonProperty("5")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
