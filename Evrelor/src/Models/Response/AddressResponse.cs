/*
 * Holds one address row as Newtonsoft.Json reads it. Each property binds to the short key in its
 * JsonProperty attribute, not to its C# name, so renaming a property is harmless. Changing a key
 * string silently stops that value from arriving.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An address (site) of a customer, main sync ("adr").
    /// </summary>
    public class AddressResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        /// <summary>
        /// Server-side id of the customer; it stays at 0 when the key is missing.
        /// </summary>
        [JsonProperty("2")] public int FkClientServerId { get; set; }
        [JsonProperty("3")] public string Code { get; set; }
        [JsonProperty("4")] public string Societe { get; set; }
        [JsonProperty("5")] public string Nom { get; set; }
        [JsonProperty("6")] public string Prenom { get; set; }
        [JsonProperty("7")] public string Email { get; set; }
        [JsonProperty("8")] public string Phone { get; set; }
        [JsonProperty("9")] public string Adresse { get; set; }
        [JsonProperty("10")] public string CodePostal { get; set; }
        [JsonProperty("11")] public string Ville { get; set; }
        [JsonProperty("12")] public string Instructions { get; set; }
        [JsonProperty("13")] public string Comment { get; set; }
        /// <summary>
        /// Latitude and Longitude are plain doubles, so an address sent without coordinates reads
        /// as 0, 0 rather than as missing.
        /// </summary>
        [JsonProperty("14")] public double Latitude { get; set; }
        [JsonProperty("15")] public double Longitude { get; set; }
        [JsonProperty("16")] public int IsActif { get; set; }
        [JsonProperty("17")] public DateTime? AddDate { get; set; }
        [JsonProperty("18")] public DateTime? EditDate { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
