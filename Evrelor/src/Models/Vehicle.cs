using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A vehicle of the company; FkUserServerId is the technician who drives it (0 = nobody),
    /// whose new interventions are done with it.
    /// </summary>
    [Table("Vehicle")]
    public class Vehicle : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string Title { get; set; }

        public int FkUserServerId { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public Vehicle()
        {
        }

        public Vehicle(VehicleResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(VehicleResponse response)
        {
            ServerId = response.ServerId;
            Title = response.Title;
            FkUserServerId = response.FkUserServerId;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
