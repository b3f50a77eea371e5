/*
 * Expense category stored in the local "ExpenseCategory" table and serialized with "exc…" keys. It
 * is created from, or refreshed by, an ExpenseCategoryResponse.
 */
using Newtonsoft.Json;
using Evrelor.Models.Response;
using SQLite;
using System;

namespace Evrelor.Models
{
    [Table("ExpenseCategory")]
    public class ExpenseCategory : BaseModel
    {
        [JsonProperty("excId"), PrimaryKey]
        public Guid Id { get; set; }

        [JsonProperty("expUserId")]
        public int UserId { get; set; }

        [JsonProperty("excIdServer")]
        public int ServerId { get; set; }

        [JsonProperty("excName")]
        public string Name { get; set; }

        [JsonProperty("excOn")]
        public int IsActif { get; set; }

        [JsonProperty("excModifOn")]
        public DateTime? EditDate { get; set; }

        public string CaName
        {
            // Display label with a fixed French prefix; a null Name gives just "Catégorie : ".
            get => "Catégorie : " + Name;
        }

        public ExpenseCategory()
        {
        }

        public ExpenseCategory(ExpenseCategoryResponse response)
        {
            // Always a new Guid, because this response supplies no key to reuse.
            // UpdateFromResponse keeps the existing key.
            Id = Guid.NewGuid();
            ServerId = response.ServerId;
            Name = response.Name;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }

        public void UpdateFromResponse(ExpenseCategoryResponse response)
        {
            ServerId = response.ServerId;
            Name = response.Name;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
