/*
 * Maps one key/description pair, stored in the local SQLite table Cerfa15497NatureR and exchanged
 * as JSON, which Cerfa15497.DisplayValue matches by KeyName to describe a stored value.
 */
using Newtonsoft.Json;
using Evrelor.Models.Response;
using SQLite;
using System;

namespace Evrelor.Models
{
    [Table("Cerfa15497NatureR")]
    public class Cerfa15497NatureR : BaseModel
    {
        #region Public properties

        [SQLite.PrimaryKey]
        [JsonProperty("cId")]
        public Guid Id { get; set; }

        [JsonProperty("cIdServer")]
        public int ServerId { get; set; }

        [JsonProperty("cKeyName")]
        public string KeyName { get; set; }

        [JsonProperty("cValue")]
        public string CerfaValue { get; set; }

        [JsonProperty("cAddDate")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("cModifOn")]
        public DateTime? EditDate { get; set; }

        [JsonProperty("cUserId")]
        public int UserId { get; set; }

        #endregion

        #region Class methods

        public Cerfa15497NatureR() { }

        /// <summary>
        /// Gives the row a new local Guid on each call and copies the server fields, AddDate
        /// included; UserId stays 0.
        /// </summary>
        public Cerfa15497NatureR(Cerfa15497NatureRResponse response)
        {
            Id = Guid.NewGuid();
            ServerId = response.ServerId;
            KeyName = response.KeyName;
            CerfaValue = response.CerfaValue;
            AddDate = response.AddDate;
            EditDate = response.LastModifDate;
        }

        /// <summary>
        /// Refreshes the row in place while keeping Id and ServerId.
        /// </summary>
        public void UpdateFromResponse(Cerfa15497NatureRResponse response)
        {
            KeyName = response.KeyName;
            CerfaValue = response.CerfaValue;
            AddDate = response.AddDate;
            EditDate = response.LastModifDate;
        }

        #endregion
    }
}
