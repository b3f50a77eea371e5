/*
 * Stores an intervention category as a local SQLite row built from an
 * InterventionCategoryResponse. UpdateFromResponse copies the server fields and keeps Id and
 * UserId.
 */
using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A category of interventions (Intervention.FkInterventionCategoryServerId), picked in the
    /// intervention form.
    /// </summary>
    [Table("InterventionCategory")]
    public class InterventionCategory : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string Title { get; set; }

        public string Comment { get; set; }

        public string ColorHex { get; set; }

        public int IsEnable { get; set; }

        public DateTime? LastUpdate { get; set; }

        public InterventionCategory()
        {
        }

        public InterventionCategory(InterventionCategoryResponse response)
        {
            // No K is read here, so each construction makes a fresh Guid. Two rows built from the
            // same response therefore get different keys, and only ServerId ties a row to the
            // server's record.
            Id = Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(InterventionCategoryResponse response)
        {
            ServerId = response.ServerId;
            Title = response.Title;
            Comment = response.Comment;
            ColorHex = response.ColorHex;
            IsEnable = response.IsEnable;
            LastUpdate = response.LastUpdate;
        }
    }
}
