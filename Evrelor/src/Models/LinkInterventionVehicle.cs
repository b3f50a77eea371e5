/*
 * Stores, as a SQLite row, the vehicle used on an intervention, with the intervention known by
 * server id or by device Guid. A response builds or refreshes it. UpdateFromResponse keeps the
 * key, FkInterventionAppliId, UserId and IsToSync, while the Vehicle is attached in memory only
 * for VehicleTitle.
 */
using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A vehicle used for an intervention; the intervention may be known only by the Guid of a
    /// row made on the device.
    /// </summary>
    [Table("LinkInterventionVehicle")]
    public class LinkInterventionVehicle : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public Guid FkInterventionAppliId { get; set; }

        public int FkInterventionServerId { get; set; }

        public int FkVehicleServerId { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public Vehicle Vehicle { get; set; }

        /// <summary>
        /// Empty text while no Vehicle is attached, so a binding shows nothing instead of throwing.
        /// </summary>
        [Ignore, JsonIgnore]
        public string VehicleTitle => Vehicle?.Title ?? "";

        public LinkInterventionVehicle()
        {
        }

        public LinkInterventionVehicle(LinkInterventionVehicleResponse response)
        {
            // A K that does not parse as a Guid gives a new random key.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(LinkInterventionVehicleResponse response)
        {
            ServerId = response.ServerId;
            FkInterventionServerId = response.FkInterventionServerId;
            FkVehicleServerId = response.FkVehicleServerId;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
