/*
 * Stores, as a SQLite row, the link between an intervention and an issue by their server ids only,
 * with the linked Issue attached in memory for display. UpdateFromResponse copies the server
 * fields and keeps the key and UserId.
 */
using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// An issue linked to an intervention on the server; the detail lists it by the issue's
    /// number and title (issue_code, issue_title) and opens the issue.
    /// </summary>
    [Table("LinkInterventionIssue")]
    public class LinkInterventionIssue : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public int FkInterventionServerId { get; set; }

        public int FkIssueServerId { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? EditDate { get; set; }

        [Ignore, JsonIgnore]
        public Issue Issue { get; set; }

        /// <summary>
        /// A link whose Issue is not attached shows code 0 and an empty title rather than throwing.
        /// </summary>
        [Ignore, JsonIgnore]
        public int issue_code => Issue?.CodeId ?? 0;

        [Ignore, JsonIgnore]
        public string issue_title => Issue?.Title ?? "";

        public LinkInterventionIssue()
        {
        }

        public LinkInterventionIssue(LinkInterventionIssueResponse response)
        {
            // A K that does not parse as a Guid gives a new random key.
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(LinkInterventionIssueResponse response)
        {
            ServerId = response.ServerId;
            FkInterventionServerId = response.FkInterventionServerId;
            FkIssueServerId = response.FkIssueServerId;
            // The server's IsActif replaces the default of 1.
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
