/*
 * Stores, in its own SQLite table, the link between an intervention and an equipment, holding each
 * side by a device Guid and by a server id. A row built from a server response takes its key from
 * K, then copies the server fields through UpdateFromResponse. The display properties are neither
 * stored nor serialized, and read the Equipment attached to the row, giving empty strings while
 * none is attached.
 */
using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An equipment worked on during an intervention; either side may be known only by the
    /// Guid of a row made on the device.
    /// </summary>
    [Table("LinkInterventionEquipment")]
    public class LinkInterventionEquipment : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public Guid FkInterventionAppliId { get; set; }

        public int FkInterventionServerId { get; set; }

        public Guid FkEquipmentAppliId { get; set; }

        public int FkEquipmentServerId { get; set; }

        /// <summary>
        /// New rows made on the device start active; a server response overwrites this with its own
        /// value.
        /// </summary>
        public int IsActif { get; set; } = 1;

        public DateTime? AddDate { get; set; }

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public Equipment Equipment { get; set; }

        [Ignore, JsonIgnore]
        public string EquipmentName => Equipment?.Title ?? "";

        [Ignore, JsonIgnore]
        public string EquipmentCode => Equipment?.Code ?? "";

        /// <summary>
        /// The install date is shown with a two-digit day and month and a four-digit year, and is
        /// empty when there is no equipment or no install date.
        /// </summary>
        [Ignore, JsonIgnore]
        public string EquipmentDateInstall => Equipment?.DateInstall?.ToString("dd/MM/yyyy") ?? "";

        /// <summary>
        /// The equipment opens through its name, or through a "detail" button when the workspace
        /// asks for one.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsShowEquipmentDetailButton => AppSettings.DetailInterventionShowEquipmentDetailButton;

        /// <summary>
        /// This is the inverse of IsShowEquipmentDetailButton, so exactly one of the two is true.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsShowLinkEquipment => !AppSettings.DetailInterventionShowEquipmentDetailButton;

        public LinkInterventionEquipment()
        {
        }

        public LinkInterventionEquipment(LinkInterventionEquipmentResponse response)
        {
            // A K that parses as a Guid becomes the key; an empty or malformed K gets a fresh Guid
            // instead of failing.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// The Id, UserId, both device Guids and IsToSync are left untouched, so local links and
        /// the sync flag survive an update.
        /// </summary>
        public void UpdateFromResponse(LinkInterventionEquipmentResponse response)
        {
            ServerId = response.ServerId;
            FkInterventionServerId = response.FkInterventionServerId;
            FkEquipmentServerId = response.FkEquipmentServerId;
            IsActif = response.IsActif;
            AddDate = response.AddDate;
            EditDate = response.EditDate;
        }
    }
}
