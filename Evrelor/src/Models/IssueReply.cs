/*
 * Stores a reply to an issue as a SQLite row, linked to its issue by server id or by the issue's
 * device Guid. The response constructor keys it by K when K parses as a Guid. UpdateFromResponse
 * then refreshes the server fields while keeping the key, FkIssueAppliId, UserId and IsToSync.
 */
using System;
using System.Globalization;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A reply on an issue, by a user of the workspace (internal) or by the customer.
    /// </summary>
    [Table("IssueReply")]
    public class IssueReply : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        /// <summary>
        /// Set for a reply to an issue made on the device, which has no FkIssueServerId yet.
        /// </summary>
        public Guid FkIssueAppliId { get; set; }

        public int FkIssueServerId { get; set; }

        public int FkUserServerId { get; set; }

        public string OwnerName { get; set; }

        public string Message { get; set; }

        public bool IsInternalUser { get; set; }

        public DateTime? AddDate { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        /// <summary>
        /// "Thomas Martin - 14/01/2025 09:00", as the reply's header shows it.
        /// </summary>
        [Ignore, JsonIgnore]
        public string displayOwner => AddDate.HasValue ? OwnerName + " - " + AddDate.Value.ToString("dd/MM/yyyy HH:mm", CultureInfo.InvariantCulture) : OwnerName;

        /// <summary>
        /// Gives "IsToSync,UserId", the two fields the server response never fills.
        /// </summary>
        [JsonIgnore]
        public string PropertyIgnore => string.Join(",", new[] { nameof(IsToSync), nameof(UserId) });

        /// <summary>
        /// SQLite builds rows through this constructor when reading; Id stays Guid.Empty until set.
        /// </summary>
        public IssueReply()
        {
        }

        public IssueReply(IssueReplyResponse response)
        {
            // A K that is not a Guid gives a new random key.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(IssueReplyResponse response)
        {
            ServerId = response.ServerId;
            FkIssueServerId = response.FkIssueServerId;
            FkUserServerId = response.FkUserServerId;
            OwnerName = response.OwnerName;
            Message = response.Message;
            IsInternalUser = response.IsInternalUser;
            // A null AddDate makes displayOwner show the owner's name alone.
            AddDate = response.AddDate;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
