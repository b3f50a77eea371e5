/*
 * One equipment row bound by Newtonsoft.Json through numbered keys, tying the item to a group, a
 * customer and an address by their server ids.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An equipment ("equ").
    /// </summary>
    public class EquipmentResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public int CodeId { get; set; }
        [JsonProperty("3")] public string Code { get; set; }
        [JsonProperty("4")] public string Title { get; set; }
        [JsonProperty("5")] public int FkCategoryServerId { get; set; }
        [JsonProperty("6")] public int FkClientServerId { get; set; }
        [JsonProperty("7")] public int FkAddressServerId { get; set; }
        /// <summary>
        /// DateInstall and DateBuy are nullable, so an unknown date stays null. DateBuy uses key
        /// "12", after EditDate, which shows that key order need not follow property order.
        /// </summary>
        [JsonProperty("8")] public DateTime? DateInstall { get; set; }
        [JsonProperty("9")] public string Comment { get; set; }
        [JsonProperty("10")] public int IsActif { get; set; }
        [JsonProperty("11")] public DateTime? EditDate { get; set; }
        [JsonProperty("12")] public DateTime? DateBuy { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
