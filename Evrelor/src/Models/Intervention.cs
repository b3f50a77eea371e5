using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Evrelor.Models.Response;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;

namespace Evrelor.Models
{
    /// <summary>
    /// A job planned for a technician. The JSON names are the server's field names (the server
    /// reads FkUserServerlId as FkUserServerId), so a row posted to set-data needs no mapping.
    /// Client, Address and Category are filled by InterventionService.
    /// </summary>
    [Table("Intervention")]
    public class Intervention : BaseModel
    {
        [PrimaryKey]
        public Guid Id { get; set; }

        public int ServerId { get; set; }

        /// <summary>
        /// Owner of the local row: the signed-in user's id.
        /// </summary>
        public int UserId { get; set; }

        public int Code { get; set; }

        public string Nom { get; set; }

        public Guid FkClientAppId { get; set; }

        public int FkClientServerId { get; set; }

        public Guid FkAddressAppId { get; set; }

        public int FkAddressServerId { get; set; }

        public Guid FkUserAppId { get; set; }

        /// <summary>
        /// Server id of the assigned technician; 0 = not assigned.
        /// </summary>
        public int FkUserServerlId { get; set; }

        /// <summary>
        /// Server id of the group (Category).
        /// </summary>
        public int FkCategoryServerId { get; set; }

        public int FkInterventionCategoryServerId { get; set; }

        public int FkFilialeServerId { get; set; }

        public int FkParentServerId { get; set; }

        /// <summary>
        /// The intervention made on the device whose added technician this one is (a child).
        /// </summary>
        public Guid FkParentAppId { get; set; }

        /// <summary>
        /// 1 low … 5 immediate.
        /// </summary>
        public int Priority { get; set; }

        /// <summary>
        /// A TodoItemStatus value.
        /// </summary>
        public int IsDone { get; set; }

        public int IntLock { get; set; }

        public System.DateTime? PlanningDateStart { get; set; }

        public System.DateTime? PlanningDateEnd { get; set; }

        /// <summary>
        /// "HH:mm".
        /// </summary>
        public string PlanningHourStart { get; set; }

        public string PlanningHourEnd { get; set; }

        public string PlanningComment { get; set; }

        public System.DateTime? DoneDateStart { get; set; }

        public System.DateTime? DoneDateEnd { get; set; }

        public string DoneHourStart { get; set; }

        public string DoneHourEnd { get; set; }

        public string DoneComment { get; set; }

        public decimal TotalTTC { get; set; }

        public decimal TotalAmountOfTax { get; set; }

        /// <summary>
        /// Server id of the contract (Contract); 0 = none.
        /// </summary>
        public int FkContractServerId { get; set; }

        public int IsActif { get; set; } = 1;

        public System.DateTime? AddDate { get; set; }

        public System.DateTime? EditDate { get; set; }

        /// <summary>
        /// When the technician last opened it (null = new to them).
        /// </summary>
        public System.DateTime? LastViewDate { get; set; }

        public bool IsToSync { get; set; }

        [Ignore, JsonIgnore]
        public Client Client { get; set; }

        [Ignore, JsonIgnore]
        public Address Address { get; set; }

        [Ignore, JsonIgnore]
        public Category Category { get; set; }

        [Ignore, JsonIgnore]
        public Contract Contract { get; set; }

        /// <summary>
        /// Its category (FkInterventionCategoryServerId), shown in the detail.
        /// </summary>
        [Ignore, JsonIgnore]
        public InterventionCategory interventionCategory { get; set; }

        [Ignore, JsonIgnore]
        public ObservableCollection<MediaLink> MediaLinks { get; set; } = new ObservableCollection<MediaLink>();

        /// <summary>
        /// The custom field values, equipment and products shown by the detail; filled by
        /// InterventionService.GetIntervention.
        /// </summary>
        /// <summary>
        /// "Yes" once done, else "No", in the app's language.
        /// </summary>
        [Ignore, JsonIgnore]
        public string IsDoneText => Xamarin.Forms.Extensions.TranslateExtension.GetValue(IsDone == (int)TodoItemStatus.Done ? "yes" : "no");

        [Ignore, JsonIgnore]
        public List<UniteLink> UniteLinks { get; set; }

        [Ignore, JsonIgnore]
        public List<LinkInterventionEquipment> LinkInterventionEquipments { get; set; }

        [Ignore, JsonIgnore]
        public List<LinkInterventionProduct> LinkInterventionProducts { get; set; }

        /// <summary>
        /// The vehicles used and the issues linked; filled by InterventionService.GetIntervention.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<LinkInterventionVehicle> VehicleLinks { get; set; }

        [Ignore, JsonIgnore]
        public List<LinkInterventionIssue> IssuesList { get; set; }

        /// <summary>
        /// The Cerfa 15497 sheets and the Cerfa 1301 rows and check lists; filled by
        /// InterventionService.GetIntervention.
        /// </summary>
        [Ignore, JsonIgnore]
        public ObservableCollection<Cerfa15497New> ListCerfa15497 { get; set; } = new ObservableCollection<Cerfa15497New>();

        [Ignore, JsonIgnore]
        public List<Cerfa15497> Cerfa1301 { get; set; } = new List<Cerfa15497>();

        [Ignore, JsonIgnore]
        public Cerfa15497 Cerfa1301_nature_travaux { get; set; }

        [Ignore, JsonIgnore]
        public Cerfa15497 Cerfa1301_nature_travaux_elements_affectes { get; set; }

        /// <summary>
        /// The assigned technician's name, as the intervention form shows it.
        /// </summary>
        [Ignore, JsonIgnore]
        public string FullNameDisplay { get; set; }

        /// <summary>
        /// One intervention per technician added besides the assigned one, as the form lists them;
        /// filled by InterventionService.GetIntervention.
        /// </summary>
        [Ignore, JsonIgnore]
        public List<Intervention> ChildInterventions { get; set; } = new List<Intervention>();

        /// <summary>
        /// Colour of the intervention's category (InterventionCategory.ColorHex), filled by
        /// InterventionService; transparent without one.
        /// </summary>
        [Ignore, JsonIgnore]
        public Color CategoryColor { get; set; } = Color.Transparent;

        /// <summary>
        /// "N° 501".
        /// </summary>
        [Ignore, JsonIgnore]
        public string LegalTitle => "N° " + Code.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// The planned day and hours, e.g. "14/01/2025 09:00 - 10:30".
        /// </summary>
        [Ignore, JsonIgnore]
        public string DateTime => (PlanningDates + " " + PlanningTime).Trim();

        [Ignore, JsonIgnore]
        public string PlanningDates => Dates(PlanningDateStart, PlanningDateEnd);

        [Ignore, JsonIgnore]
        public string PlanningTime => Hours(PlanningHourStart, PlanningHourEnd);

        [Ignore, JsonIgnore]
        public string DoneDates => Dates(DoneDateStart, DoneDateEnd);

        /// <summary>
        /// "Done: 15/01/2025 10:00 - 11:30" once a done day is set, else "".
        /// </summary>
        [Ignore, JsonIgnore]
        public string DoneDateTime => DoneDateStart.HasValue ? Xamarin.Forms.Extensions.TranslateExtension.GetValue("label_text_done") + ": " + (DoneDates + " " + DoneTime).Trim() : "";

        [Ignore, JsonIgnore]
        public string DoneTime => Hours(DoneHourStart, DoneHourEnd);

        // Row of the interventions list (mdi.ttf glyphs).

        /// <summary>
        /// The number, then the title when the workspace shows titles.
        /// </summary>
        [Ignore, JsonIgnore]
        public string NumberIntervention => AppSettings.MobileShowTitle && !string.IsNullOrWhiteSpace(Nom) ? LegalTitle + " - " + Nom : LegalTitle;

        /// <summary>
        /// An eye-off glyph when the workspace hides the customer's name.
        /// </summary>
        [Ignore, JsonIgnore]
        public string IconIsHiddenInterventionCustomer => AppSettings.MobileShowClient ? "" : "\U000F0209";

        /// <summary>
        /// A flag glyph coloured by ColorPriorityIntervention, when priorities are shown.
        /// </summary>
        [Ignore, JsonIgnore]
        public string IconPriorityIntervention => AppSettings.MobileShowPriority && Priority > 0 ? "\U000F023B" : "";

        [Ignore, JsonIgnore]
        public Color ColorPriorityIntervention
        {
            get
            {
                switch (Priority)
                {
                    case 1:
                        return Color.FromHex("#5cb85c");
                    case 3:
                        return Color.FromHex("#337ab7");
                    case 4:
                        return Color.FromHex("#f0ad4e");
                    case 5:
                        return Color.FromHex("#d9534f");
                    default:
                        return Color.LightGray;
                }
            }
        }

        /// <summary>
        /// A paper-clip glyph when files are attached.
        /// </summary>
        [Ignore, JsonIgnore]
        public string IconDocumentIntervention => MediaLinks != null && MediaLinks.Count > 0 ? "\U000F03E2" : "";

        /// <summary>
        /// Done: a ticked circle; in progress: a cog; else an empty circle.
        /// </summary>
        [Ignore, JsonIgnore]
        public string IconStatusIntervention
        {
            get
            {
                switch ((TodoItemStatus)IsDone)
                {
                    case TodoItemStatus.Done:
                        return "\U000F0133";
                    case TodoItemStatus.WillBeDone:
                        return "\U000F0493";
                    default:
                        return "\U000F0130";
                }
            }
        }

        [Ignore, JsonIgnore]
        public Color ColorStatusIntervention
        {
            get
            {
                switch ((TodoItemStatus)IsDone)
                {
                    case TodoItemStatus.Done:
                        return Color.FromHex("#5cb85c");
                    case TodoItemStatus.WillBeDone:
                        return Color.FromHex("#f0ad4e");
                    default:
                        return Color.Gray;
                }
            }
        }

        [Ignore, JsonIgnore]
        public string CustomerNameIntervention => AppSettings.MobileShowClient ? Client?.Title ?? "" : "";

        [Ignore, JsonIgnore]
        public string LocationIntervention => AppSettings.MobileShowAddress ? Address?.FullAddress ?? "" : "";

        public Intervention()
        {
        }

        public Intervention(InterventionResponse response)
        {
            Id = Guid.TryParse(response.K, out var guid) ? guid : Guid.NewGuid();
            UpdateFromResponse(response);
        }

        /// <summary>
        /// Copies the server's fields; Id, UserId, the device-only keys, LastViewDate and
        /// IsToSync are kept.
        /// </summary>
        public void UpdateFromResponse(InterventionResponse response)
        {
            ServerId = response.ServerId;
            Code = response.Code;
            Nom = response.Nom;
            FkClientServerId = response.FkClientServerId;
            FkAddressServerId = response.FkAddressServerId;
            FkUserServerlId = response.FkUserServerId;
            FkCategoryServerId = response.FkCategoryServerId;
            FkInterventionCategoryServerId = response.FkInterventionCategoryServerId;
            FkFilialeServerId = response.FkFilialeServerId;
            FkParentServerId = response.FkParentServerId;
            Priority = response.Priority;
            IsDone = response.IsDone;
            IntLock = response.IntLock;
            PlanningDateStart = response.PlanningDateStart;
            PlanningDateEnd = response.PlanningDateEnd;
            PlanningHourStart = response.PlanningHourStart;
            PlanningHourEnd = response.PlanningHourEnd;
            PlanningComment = response.PlanningComment;
            DoneDateStart = response.DoneDateStart;
            DoneDateEnd = response.DoneDateEnd;
            DoneHourStart = response.DoneHourStart;
            DoneHourEnd = response.DoneHourEnd;
            DoneComment = response.DoneComment;
            TotalTTC = response.TotalTTC;
            TotalAmountOfTax = response.TotalAmountOfTax;
            FkContractServerId = response.FkContractServerId;
            IsActif = response.IsActif;
            AddDate = response.AddDate;
            EditDate = response.EditDate;
        }

        static string Dates(System.DateTime? start, System.DateTime? end)
        {
            if (!start.HasValue)
            {
                return "";
            }
            var text = start.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture);
            return end.HasValue && end.Value.Date != start.Value.Date
                ? text + " - " + end.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture)
                : text;
        }

        static string Hours(string start, string end)
        {
            if (string.IsNullOrWhiteSpace(start))
            {
                return end ?? "";
            }
            return string.IsNullOrWhiteSpace(end) ? start : start + " - " + end;
        }
    }
}
