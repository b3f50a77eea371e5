using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-invoices: the server id and number given to each posted invoice and line.
    /// </summary>
    public class SetSyncInvoiceResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        [JsonProperty("invoices")] public List<SetSyncRowResponse> Invoices { get; set; } = new List<SetSyncRowResponse>();
        [JsonProperty("invoice_lines")] public List<SetSyncRowResponse> InvoiceLines { get; set; } = new List<SetSyncRowResponse>();
    }
}
