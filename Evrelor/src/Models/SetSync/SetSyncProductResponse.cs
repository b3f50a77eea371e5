using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-products: the server id and number (code_id) of each posted product, in rows
    /// shaped as the ratings reply's.
    /// </summary>
    public class SetSyncProductResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        [JsonProperty("products")] public List<RatingsResponse> ListProducts { get; set; } = new List<RatingsResponse>();
    }
}
