/*
 * Stores one choice of a custom field, linked to it by UniteServerId. Like Unite, it takes K as
 * its Guid when K parses, else a new one, and UpdateFromResponse copies the server's values
 * without touching Id or UserId.
 */
using System;
using Evrelor.Models.Response;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// One choice of the custom field UniteServerId.
    /// </summary>
    [Table("UniteItem")]
    public class UniteItem : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        /// <summary>
        /// Points at Unite.ServerId, not at the field's Guid.
        /// </summary>
        public int UniteServerId { get; set; }

        public string Value { get; set; }

        public int Position { get; set; }

        public int IsActif { get; set; } = 1;

        public UniteItem()
        {
        }

        public UniteItem(UniteItemResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(UniteItemResponse response)
        {
            ServerId = response.ServerId;
            UniteServerId = response.UniteServerId;
            Value = response.Value;
            Position = response.Position;
            IsActif = response.IsActif;
        }
    }
}
