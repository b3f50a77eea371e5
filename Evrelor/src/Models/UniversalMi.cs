/*
 * Maps one record between API JSON, under keys prefixed mi, and a local SQLite table named
 * UniversalMi that is keyed by a Guid. A UniversalMiResponse either creates a row through the
 * constructor, which chooses the Id, or refreshes an existing row through UpdateFromResponse. The
 * row also carries four related objects: Employee, Client, Site and Filiale. These are neither
 * stored nor serialized, and neither path fills them from a response. Two read-only display
 * strings are derived from Date, Title and Code.
 */
using Newtonsoft.Json;
using Evrelor.Models.Response;
using Evrelor.Services;
using Plugin.Connectivity;
using System;
using System.Linq;
using TinyMVVM;

namespace Evrelor.Models
{
    [SQLite.Table("UniversalMi")]
    public class UniversalMi: BaseModel
    {


        /// <summary>
        /// Backing fields for the related-object properties below; they hold a value only after a
        /// caller assigns it.
        /// </summary>
        User employee;
        Client client;
        Address site;
        Filiale filiale;

        [SQLite.PrimaryKey]
        [JsonProperty("miId")]
        public Guid Id { get; set; }

        [JsonProperty("miServerId")]
        public int ServerId { get; set; }
        /// <summary>
        /// The Fk ids come straight from the response and are the only link kept to the related
        /// objects; nothing here looks them up.
        /// </summary>
        [JsonProperty("miFkModuleId")]
        public int FkModuleId { get; set; }
        [JsonProperty("miFkUserId")]
        public int FkUserId { get; set; }
        [JsonProperty("miFkClientId")]
        public int FkClientId { get; set; }
        [JsonProperty("miFkAdresseId")]
        public int FkAdresseId { get; set; }
        [JsonProperty("miFkFilialeId")]
        public int FkFilialeId { get; set; }
        [JsonProperty("miCodeId")]
        public int CodeId { get; set; }
        [JsonProperty("miTitle")]
        public string Title { get; set; }
        [JsonProperty("miComment")]
        public string Comment { get; set; }
        [JsonProperty("miDate")]
        public DateTime? Date { get; set; }
        [JsonProperty("miDateStart")]
        public DateTime? DateStart { get; set; }
        [JsonProperty("miDateEnd")]
        public DateTime? DateEnd { get; set; }
        /// <summary>
        /// Hours, amount and coordinates stay raw strings, with no parsing or checking here.
        /// </summary>
        [JsonProperty("miHourStart")]
        public string HourStart { get; set; }
        [JsonProperty("miHourEnd")]
        public string HourEnd { get; set; }
        [JsonProperty("miCode")]
        public string Code { get; set; }
        [JsonProperty("miAmount")]
        public string Amount { get; set; }
        /// <summary>
        /// Newtonsoft matches on this exact key text, so it must keep the API's spelling for the
        /// value to deserialize.
        /// </summary>
        [JsonProperty("miLongtitude")]
        public string Longtitude { get; set; }
        [JsonProperty("miLatitude")]
        public string Latitude { get; set; }
        [JsonProperty("miIsFavorite")]
        public int IsFavorite { get; set; }
        [JsonProperty("miIsActif")]
        public int IsActif { get; set; }
        [JsonProperty("miLastModifDate")]
        public DateTime? LastModifDate { get; set; }




        public bool IsToSync { get; set; }
        public string PropertyIgnore => string.Join(",", new string[] { nameof(IsToSync) });


        /// <summary>
        /// Ignored by both SQLite and JSON, so the object is neither stored nor serialized; its
        /// setter goes through SetProperty, like the three properties that follow.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public User Employee
        {
            get
            {
                return employee;
            }
            set
            {
                SetProperty(ref employee, value);
            }
        }

        [SQLite.Ignore]
        [JsonIgnore]
        public Client Client
        {
            get
            {
                return client;
            }
            set
            {
                SetProperty(ref client, value);
            }
        }

        [SQLite.Ignore]
        [JsonIgnore]
        public Address Site
        {
            get
            {
                return site;
            }
            set
            {
                SetProperty(ref site, value);
            }
        }

        [SQLite.Ignore]
        [JsonIgnore]
        public Filiale Filiale
        {
            get
            {
                return filiale;
            }
            set
            {
                SetProperty(ref filiale, value);
            }
        }


        /// <summary>
        /// Formats Date as a two-digit day, a two-digit month and a four-digit year. In a custom
        /// format string the / is the current culture's date separator, so the output can vary by
        /// culture. A null Date gives an empty string.
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public string DateCreate
        {
            get
            {
                if (Date.HasValue)
                    return Date.Value.ToString("dd/MM/yyyy");
                else
                    return "";
            }
        }

        /// <summary>
        /// Joins Title and Code with " - "; a null part adds nothing, so Title "A" with a null Code
        /// gives "A - ".
        /// </summary>
        [SQLite.Ignore]
        [JsonIgnore]
        public string FullInfo
        {
            get
            {
                return Title + " - " + Code;
            }
        }




        /// <summary>
        /// SQLite-net's generic queries need a public parameterless constructor, so keep this one
        /// even though it sets nothing.
        /// </summary>
        public UniversalMi()
        {

        }

        public UniversalMi(UniversalMiResponse response)
        {
            // A K that parses as a Guid becomes Id; otherwise a fresh random Guid is used, so two
            // builds from the same such response get different Ids.
            Guid guidResult;

            // in New sync guid is send from API
            if (!string.IsNullOrWhiteSpace(response.K) &&
                Guid.TryParse(response.K, out guidResult))
            {
                Id = guidResult;
            }
            // in olds sync guid is generate
            else
            {
                Id = Guid.NewGuid();
            }

            ServerId = response.ServerId;
            FkModuleId = response.FkModuleId;
            FkUserId = response.FkUserId;
            FkClientId = response.FkClientId;
            FkAdresseId = response.FkAdresseId;
            FkFilialeId = response.FkFilialeId;
            CodeId = response.CodeId;
            Title = response.Title;
            Comment = response.Comment;
            Date = response.Date;
            DateStart = response.DateStart;
            DateEnd = response.DateEnd;
            HourStart = response.HourStart;
            HourEnd = response.HourEnd;
            Code = response.Code;
            Amount = response.Amount;
            Latitude = response.Latitude;
            Longtitude = response.Longtitude;
            IsFavorite = response.IsFavorite;
            LastModifDate = response.LastModifDate;
            IsActif = response.IsActif;

        }

        /// <summary>
        /// Copies every mapped field except Id and leaves IsToSync and the four related objects as
        /// they were. If an Fk id changes here, the attached object no longer matches it until the
        /// caller reassigns it.
        /// </summary>
        public void UpdateFromResponse(UniversalMiResponse response)
        {
            ServerId = response.ServerId;
            FkModuleId = response.FkModuleId;
            FkUserId = response.FkUserId;
            FkClientId = response.FkClientId;
            FkAdresseId = response.FkAdresseId;
            FkFilialeId = response.FkFilialeId;
            CodeId = response.CodeId;
            Title = response.Title;
            Comment = response.Comment;
            Date = response.Date;
            DateStart = response.DateStart;
            DateEnd = response.DateEnd;
            HourStart = response.HourStart;
            HourEnd = response.HourEnd;
            Code = response.Code;
            Amount = response.Amount;
            Latitude = response.Latitude;
            Longtitude = response.Longtitude;
            IsFavorite = response.IsFavorite;
            LastModifDate = response.LastModifDate;
            IsActif = response.IsActif;
        }
    }
}
