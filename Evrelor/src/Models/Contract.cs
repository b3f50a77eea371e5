/*
 * Stores a customer contract as a local SQLite row created from a ContractResponse. Its K becomes
 * the Guid key when it parses, and a new Guid is made otherwise. UpdateFromResponse then copies
 * the server fields and leaves Id and UserId as they were.
 */
using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A customer contract an intervention may be done under, as the contract look-up lists it.
    /// </summary>
    [Table("Contract")]
    public class Contract : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int CodeId { get; set; }

        public string ConCode { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// Defaults to 1 (EnumActiveState.Actf) until a response sets it.
        /// </summary>
        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public Contract()
        {
        }

        public Contract(ContractResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(ContractResponse response)
        {
            ServerId = response.ServerId;
            CodeId = response.CodeId;
            ConCode = response.ConCode;
            Title = response.Title;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
