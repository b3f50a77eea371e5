/*
 * Stores an issue as a SQLite row keyed by a device Guid, with both server ids and device Guids
 * for its customer and site. A server response either creates it, keyed by its K when that parses,
 * or refreshes it through UpdateFromResponse. The refresh leaves the key, the device Guids, UserId
 * and IsToSync untouched, so links made on the device and the sync flag stay. The Ignore
 * properties hold related objects and display text that are neither stored in the table nor
 * serialized.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An issue (ticket): its customer and site, branch (type of activity), priority, start date
    /// and whether it is closed. IssueService fills its customer, site, replies, linked
    /// equipment, custom field values and files.
    /// </summary>
    [Table("Issue")]
    public class Issue : BaseModel
    {
        /// <summary>
        /// A Guid key lets an issue made on the device have a row before the server gives it a
        /// ServerId.
        /// </summary>
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int CodeId { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public Guid FkClientAppliId { get; set; }

        public int FkClientServerId { get; set; }

        public Guid FkAddressAppliId { get; set; }

        public int FkAddressServerId { get; set; }

        public int FkUserServerId { get; set; }

        public int FkFilialeServerId { get; set; }

        public int Priority { get; set; }

        public DateTime? DateStart { get; set; }

        public int IsClosed { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        /// <summary>
        /// Filled in memory only; the Fk columns above are what the row keeps of the customer and
        /// site.
        /// </summary>
        [Ignore, JsonIgnore]
        public Client Client { get; set; }

        [Ignore, JsonIgnore]
        public Address Address { get; set; }

        [Ignore, JsonIgnore]
        public ObservableCollection<LinkIssueEquipment> LinkIssueEquipments { get; set; } = new ObservableCollection<LinkIssueEquipment>();

        [Ignore, JsonIgnore]
        public List<UniteLink> UniteLinks { get; set; } = new List<UniteLink>();

        /// <summary>
        /// The replies, oldest first.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<IssueReply> Messages { get; set; } = new ObservableCollection<IssueReply>();

        [Ignore, JsonIgnore]
        public ObservableCollection<MediaLink> MediaLinks { get; set; } = new ObservableCollection<MediaLink>();

        /// <summary>
        /// "N° 3 - Porte bloquée"; the title alone until the server gives the number.
        /// </summary>
        [Ignore, JsonIgnore]
        public string LegalTitle => CodeId > 0 ? "N° " + CodeId.ToString(CultureInfo.InvariantCulture) + " - " + Title : Title;

        /// <summary>
        /// "14/01/2025 08:30".
        /// </summary>
        [Ignore, JsonIgnore]
        public string DateAndTime => DateStart?.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) ?? "";

        /// <summary>
        /// Gives "IsToSync,UserId", the names of the two fields that UpdateFromResponse never sets.
        /// </summary>
        [JsonIgnore]
        public string PropertyIgnore => string.Join(",", new[] { nameof(IsToSync), nameof(UserId) });

        /// <summary>
        /// SQLite builds rows through this constructor when it reads the table; Id stays Guid.Empty
        /// until set.
        /// </summary>
        public Issue()
        {
        }

        public Issue(IssueResponse response)
        {
            // A K that does not parse as a Guid gives a new random key, so the row still gets a
            // unique Id.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(IssueResponse response)
        {
            // Only server-side fields are copied: FkClientAppliId and FkAddressAppliId keep the
            // device links.
            ServerId = response.ServerId;
            CodeId = response.CodeId;
            Title = response.Title;
            Description = response.Description;
            FkClientServerId = response.FkClientServerId;
            FkAddressServerId = response.FkAddressServerId;
            FkUserServerId = response.FkUserServerId;
            FkFilialeServerId = response.FkFilialeServerId;
            Priority = response.Priority;
            DateStart = response.DateStart;
            IsClosed = response.IsClosed;
            // The server's IsActif replaces the default of 1, so an issue disabled on the server
            // becomes inactive here too.
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
