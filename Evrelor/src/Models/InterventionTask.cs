/*
 * Maps a workspace task between a row of the local SQLite table and the server's response: the
 * response constructor picks the row's key, and UpdateFromResponse copies the server fields onto a
 * new or an existing row.
 */
using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A task of the workspace that an intervention plans and records as done, with the minutes
    /// it usually takes.
    /// </summary>
    [Table("InterventionTask")]
    public class InterventionTask : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string Nom { get; set; }

        public int Minute { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public InterventionTask()
        {
        }

        public InterventionTask(InterventionTaskResponse response)
        {
            // A K that does not parse as a Guid gives a new random key instead.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(InterventionTaskResponse response)
        {
            // Id and UserId are left as they are; IsActif below replaces its default of 1 with the
            // server's value.
            ServerId = response.ServerId;
            Nom = response.Nom;
            Minute = response.Minute;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
