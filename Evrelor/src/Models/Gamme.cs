/*
 * Gamme record stored in the "Gamme" table and serialized with "ga…" keys, where JSON "gaUUID" is
 * the local Guid key and "gaId" the server id. Recurrence periodicity arrives as a numeric string,
 * which RecurrencePeriodiciteText maps onto a fixed table of French labels. FullTitle builds a
 * numbered title. The response constructor creates a record that is not flagged for sync, and
 * UpdateFromResponse refreshes the same fields in place.
 */
using Newtonsoft.Json;
using Evrelor.Models.Response;
using SQLite;
using System;

namespace Evrelor.Models
{
    [Table("Gamme")]
    public class Gamme : BaseModel
    {
        [JsonProperty("gaUUID"), PrimaryKey]
        public Guid Id { get; set; }

        [JsonProperty("gaId")]
        public int ServerId { get; set; }

        [JsonProperty("gaUserId")]
        public int UserId { get; set; }

        [JsonProperty("gaCodeId")]
        public int CodeId { get; set; }

        

        [JsonProperty("gaTitle")]
        public string Title { get; set; }

        [JsonProperty("gaCode")]
        public string Code { get; set; }

        [JsonProperty("gaHour")]
        public string Hour { get; set; }

        [JsonProperty("gaMinute")]
        public string Minute { get; set; }

        /// <summary>
        /// Labels looked up by the parsed periodicity number, from index 0 to 7.
        /// </summary>
        private string[] periodictText = {
                "Aucune",
                "Hebdomadaire",
                "Mensuel",
                "Trimestriel",
                "Semestriel",
                "",
                "Annuel",
                "Bisannuel"
        };

        [JsonProperty("gaRecurrencePeriodicite")]
        public string RecurrencePeriodicite { get; set; }

        [JsonIgnore]
        public string RecurrencePeriodiciteText
        {
            get
            {
                int rp;
                // The string must parse as an integer within the table's bounds. "2" gives
                // "Mensuel" and "6" gives "Annuel", while "8", "-1", null or "abc" give "".
                if (Int32.TryParse(RecurrencePeriodicite, out rp) && rp > -1 && rp < periodictText.Length)
                {
                    return periodictText[rp];
                }
                return "";
            }
        }


        [JsonProperty("gaRecurrenceRepeat")]
        public string RecurrenceRepeat { get; set; }

        [JsonProperty("gaComment")]
        public string Comment { get; set; }

        [JsonProperty("gaAddedDate")]
        public DateTime? AddedDate { get; set; }

        [JsonProperty("gaLastModifDate")]
        public DateTime? LastModifDate { get; set; }

        /// <summary>
        /// Ignored for JSON but stored in SQLite. The response constructor sets it false, and
        /// UpdateFromResponse leaves it as it is.
        /// </summary>
        [JsonIgnore]
        public bool IsToSync { get; set; }

        [JsonIgnore]
        public string FullTitle
        {
            // For example, CodeId 12 and Title "Pompe" give "N°12 : Pompe"; a null Title leaves
            // "N°12 : ".
            get => "N°" + CodeId.ToString() + " : " + Title;
        }

        public Gamme()
        {
        }

        public Gamme(GammeResponse response)
        {
            Guid guid;
            // Keeps the key from response.K when it parses. Otherwise a new Guid is generated, so
            // a blank or malformed K never matches an existing row.
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out guid))
            {
                Id = guid;
            }
            else
            {
                Id = Guid.NewGuid();
            }
            ServerId = response.ServerId;
            CodeId = response.CodeId;
            Code = response.Code;
            Title = response.Title;
            Hour = response.Hour;
            Minute = response.Minute;
            RecurrencePeriodicite = response.RecurrencePeriodicite;
            RecurrenceRepeat = response.RecurrenceRepeat;
            Comment = response.Comment;
            AddedDate = response.AddedDate;
            LastModifDate = response.LastModifDate;
            IsToSync = false;
        }

        public void UpdateFromResponse(GammeResponse response)
        {
            // Id, UserId and IsToSync are left untouched, so a pending local sync flag survives a
            // refresh.
            ServerId = response.ServerId;
            CodeId = response.CodeId;
            Code = response.Code;
            Title = response.Title;
            Hour = response.Hour;
            Minute = response.Minute;
            RecurrencePeriodicite = response.RecurrencePeriodicite;
            RecurrenceRepeat = response.RecurrenceRepeat;
            Comment = response.Comment;
            AddedDate = response.AddedDate;
            LastModifDate = response.LastModifDate;
        }
    }
}
