/*
 * One intervention row bound by Newtonsoft.Json through numbered keys. It carries links to
 * customer, address, user, group, branch, parent and contract as server ids, its planned and done
 * periods, and its totals. Missing keys leave ints and decimals at 0 and strings and dates null.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    /// <summary>
    /// An intervention, main sync ("int") and intervention history.
    /// </summary>
    public class InterventionResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        /// <summary>
        /// Code is an int here, unlike the text codes of other rows, so a non-numeric code in the
        /// JSON fails to bind.
        /// </summary>
        [JsonProperty("2")] public int Code { get; set; }
        [JsonProperty("3")] public string Nom { get; set; }
        [JsonProperty("4")] public int FkClientServerId { get; set; }
        [JsonProperty("5")] public int FkAddressServerId { get; set; }
        [JsonProperty("6")] public int FkUserServerId { get; set; }
        [JsonProperty("7")] public int FkCategoryServerId { get; set; }
        [JsonProperty("8")] public int FkInterventionCategoryServerId { get; set; }
        [JsonProperty("9")] public int FkFilialeServerId { get; set; }
        [JsonProperty("10")] public int Priority { get; set; }
        [JsonProperty("11")] public int IsDone { get; set; }
        [JsonProperty("12")] public int IntLock { get; set; }
        /// <summary>
        /// Each period is split in two: the day comes as a nullable DateTime and the hour as a
        /// separate string. Nothing here joins them, so readers must combine the two themselves.
        /// </summary>
        [JsonProperty("13")] public DateTime? PlanningDateStart { get; set; }
        [JsonProperty("14")] public DateTime? PlanningDateEnd { get; set; }
        [JsonProperty("15")] public string PlanningHourStart { get; set; }
        [JsonProperty("16")] public string PlanningHourEnd { get; set; }
        [JsonProperty("17")] public string PlanningComment { get; set; }
        [JsonProperty("18")] public DateTime? DoneDateStart { get; set; }
        [JsonProperty("19")] public DateTime? DoneDateEnd { get; set; }
        [JsonProperty("20")] public string DoneHourStart { get; set; }
        [JsonProperty("21")] public string DoneHourEnd { get; set; }
        [JsonProperty("22")] public string DoneComment { get; set; }
        /// <summary>
        /// Totals are decimals, so currency amounts keep exact cents.
        /// </summary>
        [JsonProperty("23")] public decimal TotalTTC { get; set; }
        [JsonProperty("24")] public decimal TotalAmountOfTax { get; set; }
        [JsonProperty("25")] public int IsActif { get; set; }
        [JsonProperty("26")] public DateTime? AddDate { get; set; }
        [JsonProperty("27")] public DateTime? EditDate { get; set; }
        [JsonProperty("28")] public int FkParentServerId { get; set; }
        [JsonProperty("29")] public int FkContractServerId { get; set; }
        [JsonProperty("k")] public string K { get; set; }
    }
}
