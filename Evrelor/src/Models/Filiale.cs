/*
 * Stores a company branch as a local SQLite row built from a FilialeResponse. A K that parses as a
 * Guid becomes the key, and a new one is made otherwise. UpdateFromResponse copies the name, state
 * and edit date and keeps Id and UserId.
 */
using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A branch of the company.
    /// </summary>
    [Table("Filiale")]
    public class Filiale : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string Nom { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public Filiale()
        {
        }

        public Filiale(FilialeResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(FilialeResponse response)
        {
            ServerId = response.ServerId;
            Nom = response.Nom;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
