using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A clock-in: the scanned code (Nonce) of a tracking category, when it was made, and whether
    /// it still waits for the sync. The JSON names are the ones set-trackings reads.
    /// </summary>
    [Table("Tracking")]
    public class Tracking : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }
        public int ServerId { get; set; }
        public string Nonce { get; set; }
        public DateTime Date { get; set; }
        public int FkUserServerId { get; set; }
        public int FkCategoryServerId { get; set; }
        public string Comment { get; set; }
        public int IsActif { get; set; } = 1;
        public DateTime? EditDate { get; set; }
        public int UserId { get; set; }
        public bool IsToSync { get; set; }

        public string PropertyIgnore => string.Join(",", new string[] { nameof(IsToSync), nameof(UserId), nameof(PropertyIgnore) });

        public Tracking() { }

        /// <summary>
        /// K is the row's Guid when the app made it; a new Guid otherwise.
        /// </summary>
        public Tracking(TrackingResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(TrackingResponse response)
        {
            ServerId = response.ServerId;
            Nonce = response.Nonce;
            Date = response.Date ?? Date;
            FkUserServerId = response.FkUserServerId;
            FkCategoryServerId = response.FkCategoryServerId;
            Comment = response.Comment;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
