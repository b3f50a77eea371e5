/*
 * One customer row read by Newtonsoft.Json through numbered keys. The three phone numbers and the
 * fax arrive as separate strings, and the user links arrive packed as text rather than as lists.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// A customer of the main sync ("cli").
    /// </summary>
    public class ClientResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Code { get; set; }
        [JsonProperty("3")] public string Title { get; set; }
        [JsonProperty("4")] public string Societe { get; set; }
        [JsonProperty("5")] public string Nom { get; set; }
        [JsonProperty("6")] public string Prenom { get; set; }
        [JsonProperty("7")] public string Email { get; set; }
        [JsonProperty("8")] public string PhoneFixe { get; set; }
        [JsonProperty("9")] public string PhoneMobile { get; set; }
        [JsonProperty("10")] public string PhonePro { get; set; }
        [JsonProperty("11")] public string Fax { get; set; }
        [JsonProperty("12")] public string Comment { get; set; }
        [JsonProperty("13")] public int IsActif { get; set; }
        [JsonProperty("14")] public DateTime? AddDate { get; set; }
        [JsonProperty("15")] public DateTime? EditDate { get; set; }
        /// <summary>
        /// IntervenantIds and ManagerIds are single strings. Nothing here splits them into ids, so
        /// callers must do that themselves.
        /// </summary>
        [JsonProperty("16")] public string IntervenantIds { get; set; }
        [JsonProperty("17")] public string ManagerIds { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
