/*
 * Maps one record between API JSON, under keys prefixed mg, and a local SQLite table named
 * UniversalMg that is keyed by a Guid. A UniversalMgResponse either builds a new row through the
 * constructor, which also picks the Id, or refreshes an existing row through UpdateFromResponse.
 * The Has*, On*, IsFavorite and IsActif fields are plain ints that are copied unchanged and never
 * converted to bool. Neither path sets IsToSync.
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
    [SQLite.Table("UniversalMg")]
    public class UniversalMg: BaseModel
    {
       
        /// <summary>
        /// The Guid is both the SQLite primary key and the mgId JSON value; only the constructor
        /// assigns it, so it stays fixed for the life of the row.
        /// </summary>
        [SQLite.PrimaryKey]
        [JsonProperty("mgId")]
        public Guid Id { get; set; }

        [JsonProperty("mgServerId")]
        public int ServerId { get; set; }
        [JsonProperty("mgCodeId")]
        public int CodeId { get; set; }
        [JsonProperty("mgTitle")]
        public string Title { get; set; }
        [JsonProperty("mgComment")]
        public string Comment { get; set; }
        [JsonProperty("mgIsFavorite")]
        public int IsFavorite { get; set; }
        [JsonProperty("mgIsActif")]
        public int IsActif { get; set; }
        [JsonProperty("mgLastModifDate")]
        public DateTime? LastModifDate { get; set; }
        [JsonProperty("mgHasUser")]
        public int HasUser { get; set; }
        [JsonProperty("mgHasClient")]
        public int HasClient { get; set; }
        [JsonProperty("mgHasPortailClient")]
        public int HasPortailClient { get; set; }
        [JsonProperty("mgHasDate")]
        public int HasDate { get; set; }
        [JsonProperty("mgHasPeriod")]
        public int HasPeriod { get; set; }
        [JsonProperty("mgHasLocation")]
        public int HasLocation { get; set; }
        [JsonProperty("mgHasPublicPage")]
        public int HasPublicPage { get; set; }
        [JsonProperty("mgHasRss")]
        public int HasRss { get; set; }
        [JsonProperty("mgHasICal")]
        public int HasIcal { get; set; }
        [JsonProperty("mgOnPlanning")]
        public int OnPlanning { get; set; }
        [JsonProperty("mgOnMap")]
        public int OnMap { get; set; }




        public bool IsToSync { get; set; }
        /// <summary>
        /// Yields the comma-joined names listed in the array, here just IsToSync; adding a name to
        /// the array adds it to the string.
        /// </summary>
        public string PropertyIgnore => string.Join(",", new string[] { nameof(IsToSync) });





        /// <summary>
        /// SQLite-net's generic queries need a public parameterless constructor, so keep this one
        /// even though it sets nothing.
        /// </summary>
        public UniversalMg()
        {

        }

        public UniversalMg(UniversalMgResponse response)
        {
            // When K parses as a Guid, that Guid becomes Id, so rows built from the same response
            // share a key; when K is null, whitespace or not a Guid, a fresh random Guid is used,
            // and two builds from one response then get different Ids.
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
            CodeId = response.CodeId;
            Title = response.Title;
            Comment = response.Comment;
            IsFavorite = response.IsFavorite;
            LastModifDate = response.LastModifDate;
            IsActif = response.IsActif;
            HasUser = response.HasUser;
            HasClient = response.HasClient;
            HasPortailClient = response.HasPortailClient;
            HasDate = response.HasDate;
            HasPeriod = response.HasPeriod;
            HasLocation = response.HasLocation;
            HasPublicPage = response.HasPublicPage;
            HasRss = response.HasRss;
            HasIcal = response.HasICal;
            OnPlanning = response.OnPlanning;
            OnMap = response.OnMap;
            
        }

        /// <summary>
        /// Copies the same fields as the constructor, but leaves Id and IsToSync alone, so the
        /// primary key and the IsToSync value survive the refresh.
        /// </summary>
        public void UpdateFromResponse(UniversalMgResponse response)
        {
            ServerId = response.ServerId;
            CodeId = response.CodeId;
            Title = response.Title;
            Comment = response.Comment;
            IsFavorite = response.IsFavorite;
            LastModifDate = response.LastModifDate;
            IsActif = response.IsActif;
            HasUser = response.HasUser;
            HasClient = response.HasClient;
            HasPortailClient = response.HasPortailClient;
            HasDate = response.HasDate;
            HasPeriod = response.HasPeriod;
            HasLocation = response.HasLocation;
            HasPublicPage = response.HasPublicPage;
            HasRss = response.HasRss;
            HasIcal = response.HasICal;
            OnPlanning = response.OnPlanning;
            OnMap = response.OnMap;
        }
    }
}
