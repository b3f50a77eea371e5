/*
 * Maps the set-expenses reply into two lists that start empty. Posted expenses get a server id and
 * an expense number; their lines get only a server id.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evrelor.Models.SetSync
{
    /// <summary>
    /// Reply of set-expenses.
    /// </summary>
    public class SetSyncExpenseResponse
    {
        [JsonProperty("success")] public string Success { get; set; }
        [JsonProperty("expenses")] public List<ExpenseResponse> Expenses { get; set; } = new List<ExpenseResponse>();
        [JsonProperty("expenses_lines")] public List<ExpenseLineResponse> ExpensesLines { get; set; } = new List<ExpenseLineResponse>();
    }

    public class ExpenseResponse
    {
        [JsonProperty("appli_id")] public string AppId { get; set; }
        [JsonProperty("server_id")] public int ServerId { get; set; }
        /// <summary>
        /// The expense number is text, unlike the int code_id that the equipment and ratings
        /// replies carry.
        /// </summary>
        [JsonProperty("expense_number")] public string ExpenseNumber { get; set; }
    }

    public class ExpenseLineResponse
    {
        [JsonProperty("appli_id")] public string AppId { get; set; }
        [JsonProperty("server_id")] public int ServerId { get; set; }
    }
}
