/*
 * Carries an expense category read by Newtonsoft.Json, each property filled from the numeric JSON
 * key in its attribute.
 */
using System;
using Newtonsoft.Json;

namespace Evrelor.Models.Response
{
    public class ExpenseCategoryResponse
    {
        [JsonProperty("1")] public int ServerId { get; set; }
        [JsonProperty("2")] public string Name { get; set; }
        [JsonProperty("3")] public DateTime? EditDate { get; set; }
        [JsonProperty("4")] public int IsActif { get; set; }
    }
}
