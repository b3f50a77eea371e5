using System;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;

namespace Evrelor.Models
{
    /// <summary>
    /// Attaches a media to a row of LinkTable ("intervention", "expense", "equipement", …), by
    /// server id or, for rows made on the device, by their Guid.
    /// </summary>
    [Table("MediaLink")]
    public class MediaLink : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        public int UserId { get; set; }

        public Guid FkMediaAppliId { get; set; }

        public int FkMediaServerId { get; set; }

        public Guid FkColumnAppliId { get; set; }

        public int FkColumnServerId { get; set; }

        public string LinkTable { get; set; }

        public int IsActif { get; set; } = 1;

        public DateTime? AddDate { get; set; }

        public DateTime? EditDate { get; set; }

        public bool IsToSync { get; set; }

        public bool IsDelete { get; set; }

        /// <summary>
        /// Its media is still to be downloaded.
        /// </summary>
        public bool IsInSync { get; set; }

        [Ignore, JsonIgnore]
        public Media Media { get; set; }

        private bool? isSynchronized;
        /// <summary>
        /// The file is on the device, unless a page set otherwise (the expense page: on the
        /// device and neither to download nor to upload).
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsSynchronized
        {
            get => isSynchronized ?? !string.IsNullOrEmpty(Media?.FilePathStorage);
            set => isSynchronized = value;
        }

        [Ignore, JsonIgnore]
        public bool IsLoading { get; set; }

        [Ignore, JsonIgnore]
        public bool IsEdited { get; set; }

        public MediaLink()
        {
        }

        public MediaLink(MediaLinkResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        public void UpdateFromResponse(MediaLinkResponse response)
        {
            ServerId = response.ServerId;
            FkMediaServerId = response.FkMediaServerId;
            FkColumnServerId = response.FkColumnServerId;
            LinkTable = response.LinkTable;
            IsActif = response.IsActif;
            AddDate = response.AddDate;
            EditDate = response.EditDate;
        }
    }
}
