using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An employee of the workspace, main sync ("usr"); K is the user's Uuid.
    /// </summary>
    public class UserResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string FullName { get; set; }
        [JsonProperty("3")] public string Email { get; set; }
        [JsonProperty("4")] public string Phone { get; set; }
        [JsonProperty("5")] public string Rang { get; set; }
        [JsonProperty("6")] public int IsActif { get; set; }
        [JsonProperty("7")] public DateTime? EditDate { get; set; }
        [JsonProperty("8")] public string Uuid { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
