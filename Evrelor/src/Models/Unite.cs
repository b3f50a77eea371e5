/*
 * Stores one custom field locally. A row built from a UniteResponse takes K as its Guid when K
 * parses, and a new Guid otherwise; UpdateFromResponse then copies the server's values onto it.
 * Neither touches UserId.
 */
using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// A custom field of LinkTableName. FieldType: 11 web site, 12 photo, 13 table, else text.
    /// </summary>
    [Table("Unite")]
    public class Unite : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public string Title { get; set; }

        public int FieldType { get; set; }

        public string LinkTableName { get; set; }

        public int Position { get; set; }

        /// <summary>
        /// Defaults to 1; UpdateFromResponse overwrites it with the server's value.
        /// </summary>
        public int IsActif { get; set; } = 1;

        /// <summary>
        /// The field this one is a sub-field of (0 = none).
        /// </summary>
        public int FkParentServerId { get; set; }

        public Unite()
        {
        }

        public Unite(UniteResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Overwrites every synced field but not Id, so applying a later reply for the row keeps
        /// its key.
        /// </summary>
        public void UpdateFromResponse(UniteResponse response)
        {
            ServerId = response.ServerId;
            Title = response.Title;
            FieldType = response.FieldType;
            LinkTableName = response.LinkTableName;
            Position = response.Position;
            IsActif = response.IsActif;
            FkParentServerId = response.FkParentServerId;
        }
    }
}
