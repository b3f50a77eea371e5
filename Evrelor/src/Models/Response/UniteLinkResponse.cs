/*
 * Carries one custom-field value row from the server; its numbered JSON keys map onto named
 * properties. UniteLink copies every field but K, which becomes its Guid key when it parses.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// The value of a custom field on the row FkLinkServerId of LinkTableName ("unl").
    /// </summary>
    public class UniteLinkResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int FkUniteServerId { get; set; }
        [JsonProperty("3")] public string LinkTableName { get; set; }
        [JsonProperty("4")] public int FkLinkServerId { get; set; }
        /// <summary>
        /// The value is taken as sent; UniteLink keeps it as one ";"-separated string.
        /// </summary>
        [JsonProperty("5")] public string UniteValue { get; set; }
        [JsonProperty("6")] public string UniteDisplay { get; set; }
        [JsonProperty("7")] public int IsActif { get; set; }
        [JsonProperty("8")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
