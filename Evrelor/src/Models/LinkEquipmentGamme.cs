using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Evrelor.Models
{
    /// <summary>
    /// Stored in the SQLite table LinkEquipmentGamme and read from JSON keys that begin with "leg".
    /// </summary>
    [Table("LinkEquipmentGamme")]
    public class LinkEquipmentGamme : BaseModel
    {
        /// <summary>
        /// Primary key of the local row; the response constructor takes it from K or from a new
        /// Guid.
        /// </summary>
        [PrimaryKey]
        [JsonProperty("legUUID")]
        public Guid Id { get; set; }

        [JsonProperty("legUserId")]
        public int UserId { get; set; }

        [JsonProperty("legFkEquipementId")]
        public int FkEquipmentId { get; set; }

        [JsonProperty("legFkGammeId")]
        public string FKGammeId { get; set; }

        [JsonProperty("legAddedDate")]
        public DateTime? AddedDate { get; set; }

        [JsonProperty("legLastModifDate")]
        public DateTime? LastModifDate { get; set; }

        /// <summary>
        /// Has no JsonProperty attribute, so Newtonsoft serializes it under its own name, IsToSync.
        /// </summary>
        public bool IsToSync { get; set; }

        public LinkEquipmentGamme() { }

        public LinkEquipmentGamme(LinkEquipmentGammeResponse response)
        {
            // Keeps K's Guid when it parses; a null, blank or malformed K gets a fresh random Guid
            // instead, so every row still has a key.
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out Guid id))
            {
                Id = id;
            }
            else
            {
                Id = Guid.NewGuid();
            }

            FkEquipmentId = response.FkEquipmentId;
            FKGammeId = response.FKGammeId;
            AddedDate = response.AddedDate;
            LastModifDate = response.LastModifDate;
        }

        /// <summary>
        /// Copies the same four fields as the constructor but leaves Id, UserId and IsToSync
        /// unchanged.
        /// </summary>
        public void UpdateFromResponse(LinkEquipmentGammeResponse response)
        {
            FkEquipmentId = response.FkEquipmentId;
            FKGammeId = response.FKGammeId;
            AddedDate = response.AddedDate;
            LastModifDate = response.LastModifDate;
        }
    }
}
