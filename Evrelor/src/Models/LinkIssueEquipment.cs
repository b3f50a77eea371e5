/*
 * Stores in SQLite and exchanges as JSON the link between an issue and a piece of equipment,
 * recording both the app-side Guid and the server int id for each end. A server response either
 * builds a new link through the constructor or refreshes an existing one through
 * UpdateFromResponse. The unstored Equipment reference feeds read-only display values that fall
 * back to empty text when it is missing.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SQLite;
using TinyMvvm;
using Evrelor.Models.Response;
using System.Linq;

namespace Evrelor.Models
{
    [Table("LinkIssueEquipment")]
    public class LinkIssueEquipment : BaseModel
    {
        /// <summary>
        /// Identifian 
        /// </summary>
        [PrimaryKey]
        [JsonProperty("liseId")]
        public Guid Id { get; set; }

        /// <summary>
        /// Id served give by server
        /// </summary>
        [JsonProperty("liseIdServer")]
        public int ServerId { get; set; }

        [JsonProperty("liseUserId")]
        public int UserId { get; set; }

        [JsonProperty("liseEquipmentUuid")]
        public Guid FkEquipmentAppliId { get; set; }

        [JsonProperty("liseEquipmentId")]
        public int FkEquipmentServerId { get; set; }

        [JsonProperty("liseIssUuid")]
        public Guid FkIssueAppliId { get; set; }

        [JsonProperty("liseIssId")]
        public int FkIssueServerId { get; set; }


        /// <summary>
        /// Backing field for IsActif, so that SetProperty from BaseModel can raise a change
        /// notification when the value changes.
        /// </summary>
        private int isActif;
        [JsonProperty("liseLinkIsActive")]
        public int IsActif
        {
            get => isActif;
            set => SetProperty(ref this.isActif, value);
        }

        /// <summary>
        /// Not a table column, so after a read from the database it stays null until code assigns
        /// it.
        /// </summary>
        [Ignore]
        public Equipment Equipment { get; set; }

        [JsonProperty("liseAddDate")]
        public DateTime? AddDate { get; set; }

        [JsonProperty("liseEditDate")]
        public DateTime? EditDate { get; set; }

        [JsonProperty("liseNom")]
        public string EquipmentName { get; set; }

        [JsonIgnore]
        public bool IsToSync { get; set; }

        /// <summary>
        /// Always yields the fixed text "IsToSync,EquipmentName,UserId".
        /// </summary>
        [JsonIgnore]
        public string PropertyIgnore => string.Join(",", new[] { "IsToSync", "EquipmentName", "UserId" });

        [JsonIgnore]
        public string EquipmentCode => Equipment?.Code ?? "";

        [JsonIgnore]
        public string EquipmentDateInstall
        {
            get
            {
                var res = "";
                // Returns empty text when there is no equipment or no install date; otherwise it
                // gives day/month/year with two-digit day and month and a four-digit year.
                if (Equipment != null && Equipment.DateInstall.HasValue)
                {
                    res = Equipment.DateInstall.Value.ToString("dd/MM/yyyy") ?? "";
                }
                return res;
            }
        }

        /// <summary>
        /// Read from AppSettings when each instance is created; the next property is its negation,
        /// so a new link starts with exactly one of the two set.
        /// </summary>
        [JsonIgnore]
        public bool IsShowEquipmentDetailButton { get; set; } = AppSettings.DetailInterventionShowEquipmentDetailButton;

        [JsonIgnore]
        public bool IsShowLinkEquipment { get; set; } = !AppSettings.DetailInterventionShowEquipmentDetailButton;


        public LinkIssueEquipment() { }

        public LinkIssueEquipment(LinkIssueEquipmentResponse response)
        {
            // Keeps the response key as Id when it parses as a Guid, otherwise assigns a fresh
            // random Guid.
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out Guid t))
                Id = t;
            else
                Id = Guid.NewGuid();

            // Neither FkEquipmentAppliId, FkIssueAppliId, UserId nor EquipmentName is taken from
            // the response, so they keep their default values.
            AddDate = response.AddDate;
            ServerId = response.ServerId;
            FkEquipmentServerId = response.FkEquipementServerId;
            FkIssueServerId = response.FkIssueServerId;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }

        /// <summary>
        /// Leaves Id, ServerId and AddDate untouched. It refreshes only the server foreign keys,
        /// the active flag and the edit date, and the active flag passes through its setter so the
        /// change notification fires.
        /// </summary>
        public void UpdateFromResponse(LinkIssueEquipmentResponse response)
        {
            FkEquipmentServerId = response.FkEquipementServerId;
            FkIssueServerId = response.FkIssueServerId;
            IsActif = response.IsActif;
            EditDate = response.EditDate;
        }
    }
}
