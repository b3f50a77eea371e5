/*
 * Stores an equipment as a local SQLite row, created or refreshed from an EquipmentResponse. The
 * constructor keeps a Guid K as the key and otherwise makes one. UpdateFromResponse copies only
 * server fields, so the device-side Guid links to client and address, UserId, AccountId and
 * IsToSync stay as they were. PropertyIgnore names the columns left out of posted rows, and the
 * [Ignore, JsonIgnore] relations are not stored.
 */
using System;
using System.Collections.Generic;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An equipment installed at a customer's address.
    /// </summary>
    [Table("Equipment")]
    public class Equipment : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int AccountId { get; set; }

        public int CodeId { get; set; }

        public string Code { get; set; }

        public string Title { get; set; }

        public int FkCategoryServerId { get; set; }

        /// <summary>
        /// Device-side link to the client. A response never sets it; only its server-id counterpart
        /// is copied.
        /// </summary>
        public Guid FkClientAppliId { get; set; }

        public int FkClientServerId { get; set; }

        public Guid FkAddressAppliId { get; set; }

        public int FkAddressServerId { get; set; }

        public DateTime? DateInstall { get; set; }

        public DateTime? DateBuy { get; set; }

        public string Comment { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        /// <summary>
        /// UpdateFromResponse does not touch it, so its value survives a refresh from the server.
        /// </summary>
        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public Client Client { get; set; }

        [Ignore, JsonIgnore]
        public Address Address { get; set; }

        /// <summary>
        /// The equipment's custom field values, filled by the equipment service's detail.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<UniteLink> UniteLinks { get; set; }

        /// <summary>
        /// Names left out of the rows posted to set-equipements.
        /// </summary>
        [Ignore, JsonIgnore]
        public string PropertyIgnore => string.Join(",", new[] { nameof(IsToSync), nameof(UserId), nameof(AccountId) });

        public Equipment()
        {
        }

        public Equipment(EquipmentResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Leaves Id, UserId, AccountId, both Guid links and IsToSync unchanged.
        /// FkCategoryServerId, FkClientServerId and FkAddressServerId come from the response.
        /// </summary>
        public void UpdateFromResponse(EquipmentResponse response)
        {
            ServerId = response.ServerId;
            CodeId = response.CodeId;
            Code = response.Code;
            Title = response.Title;
            FkCategoryServerId = response.FkCategoryServerId;
            FkClientServerId = response.FkClientServerId;
            FkAddressServerId = response.FkAddressServerId;
            DateInstall = response.DateInstall;
            DateBuy = response.DateBuy;
            Comment = response.Comment;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
