/*
 * Stores a rating given to an intervention, kept in the SQLite Ratings table and exchanged as JSON
 * with is-prefixed keys. A Rating of 0 means no score yet and drives the display properties, which
 * are not stored. Instances are created from, or refreshed by, a RatingsResponse in the same way
 * as Product.
 */
using Newtonsoft.Json;
using SQLite;
using System;

namespace Evrelor.Models
{
    [Table("Ratings")]
    public class Ratings : BaseModel
    {
        [JsonProperty("isId"), PrimaryKey]
        public Guid Id { get; set; }
        [JsonProperty("isIdServer")]
        public int ServerId { get; set; } 
        [JsonProperty("isFkInterventionId")]
        public int FkInterventionId { get; set; } 
        [JsonProperty("isFkInterventionAppliId")]
        public Guid FkInterventionAppliId { get; set; }
        [JsonProperty("isRating")]
        public int Rating { get; set; } 
        [JsonProperty("isComment")]  
        public string Comment { get; set; }
        [JsonProperty("isNonce")]
        public string Nonce { get; set; } 
        [JsonProperty("isCodeId")]
        public int CodeId { get; set; } 
        /// <summary>
        /// New ratings start active (1) unless JSON or a response sets otherwise.
        /// </summary>
        [JsonProperty("isOn")]
        public int IsActif { get; set; } = 1; 
        [JsonProperty("isModifOn")]
        public DateTime? EditDate { get; set; }
        [JsonProperty("UserId")]
        public int UserId { get; set; }

        public bool IsToSync { get; set; }

        public string PropertyIgnore => string.Join(",", new string[] { nameof(IsToSync) });

        /// <summary>
        /// A value of 0 counts as unrated: the score is shown only when it is non-zero, and the
        /// rating button only when unrated and the account is not a pro account.
        /// </summary>
        [JsonIgnore, Ignore]
        public bool IsShowRating => Rating != 0;

        [JsonIgnore, Ignore]
        public bool IsShowButtonRating => Rating == 0 && !AppSettings.IsAccountPro;

        /// <summary>
        /// Example: Rating 4 gives "4/5"; 0 gives an empty string.
        /// </summary>
        [JsonIgnore, Ignore]
        public string RatingDisplay => Rating == 0 ? "" : Rating.ToString() + "/5";

        /// <summary>
        /// Formats EditDate as day/month/year, then " at " and a 24-hour time; the "/" in the
        /// pattern becomes the current culture's date separator. Empty when there is no date.
        /// </summary>
        [JsonIgnore, Ignore]
        public string DateCreate => EditDate.HasValue ? (EditDate.Value.ToString("dd/MM/yyyy") + " at " + EditDate.Value.ToString("HH:mm")) : "";

        public Ratings() { }

        /// <summary>
        /// FkInterventionAppliId and UserId are not read from the response; Id keeps K when it is a
        /// valid Guid, otherwise it gets a new Guid.
        /// </summary>
        public Ratings(Models.Response.RatingsResponse response)
        {
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out var guid)) { Id = guid; } else { Id = Guid.NewGuid(); }
            ServerId = response.ServerId;
            FkInterventionId = response.FkInterventionId;
            Rating = response.Rating;
            Comment = response.Comment;
            Nonce = response.Nonce;
            CodeId = response.CodeId;
            EditDate = response.ModifOn;
            IsActif = response.IsActif;
        }

        /// <summary>
        /// Copies the same fields as the constructor; Id is left unchanged.
        /// </summary>
        public void UpdateFromResponse(Models.Response.RatingsResponse response)
        {
            ServerId = response.ServerId;
            FkInterventionId = response.FkInterventionId;
            Rating = response.Rating;
            Comment = response.Comment;
            Nonce = response.Nonce;
            CodeId = response.CodeId;
            EditDate = response.ModifOn;
            IsActif = response.IsActif;
        }

    }
}
