/*
 * Absence is a SQLite row in the Absence table, keyed by a local Guid, and also a JSON payload
 * that uses the server's abs* keys. It is built from an AbsenceResponse, or refreshed from one
 * while keeping its local Id. Computed properties that are neither stored nor serialized produce
 * the display title, the formatted dates, the type name and the translated status. The type name
 * depends on ListAbsenceType and AbsenceIndex, which the caller sets. Picking a status through
 * OnStatusSelectedCommand writes the new value to the local database and flags the row with
 * IsToSync. It also broadcasts ABSENCE_CHANGED when the absence request page is showing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Newtonsoft.Json;
using Evrelor.ViewModels.Issues;
using Evrelor.Views.Absences;
using SQLite;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.Models
{
    /// <summary>
    /// Class qui contient l'objet Absence
    /// </summary>
    [Table("Absence")]
    public class Absence : BaseModel
    {
        /// <summary>
        /// Id unique en local
        /// </summary>
        [JsonProperty("absAppliId"), PrimaryKey]
        public Guid Id { get; set; }

        /// <summary>
        /// Id de l'absence sur le serveur
        /// </summary>
        [JsonProperty("absId")]
        public int ServerId { get; set; }

        /// <summary>
        /// Id de l'utilisateur
        /// </summary>
        [JsonProperty("absFkUserId")]
        public int FkUserId { get; set; }

        /// <summary>
        /// Code de l'absence
        /// </summary>
        [JsonProperty("absCode")]
        public int Code { get; set; }

        /// <summary>
        /// Status de l'absence.
        /// 0 => New
        /// 1 => In progress
        /// 2 => Accepted
        /// 3 => Declined
        /// </summary>
        private int atatusAbsence;
        /// <summary>
        /// Values 0 to 3 are positions in ListStatus; any other value makes Status empty and makes
        /// SelectedIndex return -1.
        /// </summary>
        [JsonProperty("absStatus")]
        public int StatusAbsence 
        { 
            get => atatusAbsence;
            set
            {
                // SetProperty raises PropertyChanged for StatusAbsence only when the value
                // actually changes.
                SetProperty(ref atatusAbsence, value);
            }
        }

        /// <summary>
        /// Si absence inférieure ou égale à une journée
        /// </summary>
        private int showHour = 1;
        /// <summary>
        /// The field starts at 1, so a new absence formats its dates with the hour until a response
        /// or caller sets another value.
        /// </summary>
        [JsonProperty("absInHour")]
        public int ShowHour
        {
            get => showHour;
            set
            {
                SetProperty(ref showHour, value);
            }
        }

        /// <summary>
        /// 1 ==> matin inclus
        /// 0 ==> matin non inclus
        /// </summary>
        private int includingMorning;
        [JsonProperty("absDateStartType")]
        public int IncludingMorning 
        {
            get => includingMorning;
            set
            {
                SetProperty(ref includingMorning, value);
            }
        }

        /// <summary>
        /// Date du début d'absence
        /// </summary>
        [JsonProperty("absDateStart")]
        public string DateStart { get; set; }

        /// <summary>
        /// Heure de l'absence
        /// </summary>
        [JsonProperty("absHourStart")]
        public string HourStart { get; set; }

        /// <summary>
        /// 1 ==> après-midi inclus
        /// 0 ==> après-midi non inclus
        /// </summary>
        private int includingAfternoon;
        [JsonProperty("absDateEndType")]
        public int IncludingAfternoon 
        { 
            get => includingAfternoon; 
            set
            {
                SetProperty(ref includingAfternoon, value);
            }
        }
        
        /// <summary>
        /// Date du fin d'absence
        /// </summary>
        [JsonProperty("absDateEnd")]
        public string DateEnd { get; set; }

        /// <summary>
        /// Heure de fin.
        /// </summary>
        [JsonProperty("absHourEnd")]
        public string HourEnd { get; set; }

        /// <summary>
        /// Commentaire
        /// </summary>
        [JsonProperty("absComment")]
        public string Comment { get; set; }

        /// <summary>
        /// Date de derniere Synchronization de l'absence
        /// </summary>
        [JsonProperty("absModifOn")]
        public DateTime? EditDate { get; set; }

        /// <summary>
        /// Indique si l'absence est active.
        /// 0 => inactive
        /// 1 => active
        /// </summary>
        [JsonProperty("absOn")]
        public int IsActif { get; set; }

        /// <summary>
        /// Utilisateur
        /// </summary>
        [JsonProperty("UserId")]
        public int UserId { get; set; }

        /// <summary>
        /// Id Type de l'absence
        /// </summary>
        [JsonProperty("absFkTypeId")]
        public int AbsenceType { get; set; }

        /// <summary>
        /// Indique si l'absence vient d'une demande .
        /// 0 => l'absence vient d'une demande 
        /// 1 => l'absence a été créer depuis l'application
        /// </summary>
        [JsonProperty("absFromRequest")]
        public int FromRequest { get; set; }

        /// <summary>
        /// This position is used only by NameAbsenceType, to pick the AbsenceType whose Index
        /// matches; it is neither stored in the table nor serialized.
        /// </summary>
        private int absenceIndex;
        [Ignore, JsonIgnore]
        public int AbsenceIndex
        {
            get => absenceIndex; set
            {
                SetProperty(ref absenceIndex, value);
            }
        }

        //solo locale
        public bool IsToSync { get; set; }

        /// <summary>
        /// FkUser
        /// </summary>
        private User fkUser;
        /// <summary>
        /// Ignore keeps the user out of the SQLite table, but without JsonIgnore it is still
        /// serialized; LegalTitle reads its FullName.
        /// </summary>
        [Ignore]
        public User FkUser 
        {
            get => fkUser;
            set
            {
                SetProperty(ref fkUser, value);
            } 
        }

        /// <summary>
        /// Utilisateur
        /// </summary>
        private User user;
        [Ignore]
        public User User
        {
            get => user;
            set
            {
                SetProperty(ref user, value);
            }
        }

        /// <summary>
        /// With Code 12 and MobileShowNumberTitle on, the result is "N° 12 " followed by the full
        /// name; with no FkUser it ends with that trailing space, and Code 0 gives only the name.
        /// </summary>
        [Ignore, JsonIgnore]
        public string LegalTitle
        {
            get
            {
                string title = FkUser != null ? FkUser.FullName : "";
                return Code > 0 && AppSettings.MobileShowNumberTitle ? "N° " + Code.ToString() + " " + title : title;
            }
        }

        [Ignore, JsonIgnore]
        public string DateStartString
        {
            get
            {
                try
                {
                    DateTime date;
                    // DateTime.TryParse uses the current culture; text it cannot parse is returned
                    // unchanged, null included.
                    if (DateTime.TryParse(DateStart, out date))
                    {
                        // ShowHour 1 appends a space and HourStart exactly as stored; any other
                        // value shows only the date as dd-MM-yyyy.
                        return ShowHour == 1 ? date.ToString("dd-MM-yyyy") + " " + HourStart : date.ToString("dd-MM-yyyy");
                    }

                    return DateStart;
                }
                catch
                {
                    return DateStart == null ? "" : DateStart;
                }
            }
        }

        [Ignore, JsonIgnore]
        public string DateEndString
        {
            get
            {
                try
                {
                    DateTime date;
                    if (DateTime.TryParse(DateEnd, out date))
                    {
                        // Formats the same way as DateStartString, using DateEnd and HourEnd.
                        return ShowHour == 1 ? date.ToString("dd-MM-yyyy") + " " + HourEnd : date.ToString("dd-MM-yyyy");
                    }

                    return DateEnd;
                }
                catch
                {
                    return DateEnd == null ? "" : DateEnd;
                }
            }
        }

        /// <summary>
        /// Returns "" when AbsenceType is not positive, when ListAbsenceType is not assigned (a row
        /// read straight from the table, e.g. the sync's copy), or when no entry has an Index equal
        /// to AbsenceIndex.
        /// </summary>
        [Ignore, JsonIgnore]
        public string NameAbsenceType
        {
            get
            {
                if (AbsenceType > 0)
                {
                    // The match is on AbsenceIndex, not on the AbsenceType id, and the first of
                    // several entries sharing that Index wins.
                    var item = ListAbsenceType?.FindAll(abs => abs.Index == AbsenceIndex).FirstOrDefault();
                    return item != null ? item.TypeName : "";
                }

                return "";
            }
        }

        /// <summary>
        /// Get la string du status sinon affiche vide
        /// </summary>
        /// <value>The status string.</value>
        [Ignore, JsonIgnore]
        public string Status
        {
            get
            {
                // The bound check keeps a negative or too-large StatusAbsence from throwing on the
                // indexer; each read of Status builds ListStatus twice, once for Count and once
                // for the indexer.
                if (StatusAbsence >= 0 && StatusAbsence < ListStatus.Count)
                {
                    return ListStatus[StatusAbsence].Name;
                }
                return "";
            }
        }

        /// <summary>
        /// True only when Status is non-empty, meaning StatusAbsence is between 0 and 3 and its
        /// translation is not empty.
        /// </summary>
        public bool IsVisibleStatus
        {

            get
            {
                return !string.IsNullOrEmpty(Status);
            }
        }

        /// <summary>
        /// Liste des Status
        /// </summary>
        /// <value>The list of statuses.</value>
        [Ignore, JsonIgnore]
        public ObservableCollection<NewIssueViewModel.Status> ListStatus
        {
            get
            {
                // A new collection with freshly translated names is built on every read, so
                // callers never share an instance and the names follow the current translations.
                var temp = new ObservableCollection<NewIssueViewModel.Status>();
                temp.Add(new NewIssueViewModel.Status(0, TranslateExtension.GetValue("title_status_New"), string.Empty,false));
                temp.Add(new NewIssueViewModel.Status(1, TranslateExtension.GetValue("title_status_InProgress"), string.Empty, false));
                temp.Add(new NewIssueViewModel.Status(2, TranslateExtension.GetValue("title_status_Accepted"), string.Empty, false));
                temp.Add(new NewIssueViewModel.Status(3, TranslateExtension.GetValue("title_status_Decline"), string.Empty, false));
                return temp;
            }
        }

        [Ignore, JsonIgnore]
        public int SelectedIndex
        {
            get
            {
                // Maps the translated Status back to its position by comparing it with the texts
                // for the same keys that ListStatus uses. For example, StatusAbsence 2 gives the
                // Accepted text, so this returns 2. A Status matching none of the texts returns
                // -1.
                if (Status.Equals(TranslateExtension.GetValue("title_status_New")))
                    return 0;
                else if (Status.Equals(TranslateExtension.GetValue("title_status_InProgress")))
                    return 1;
                else if (Status.Equals(TranslateExtension.GetValue("title_status_Accepted")))
                    return 2;
                else if (Status.Equals(TranslateExtension.GetValue("title_status_Decline")))
                    return 3;
                return -1;
            }
        }

        private NewIssueViewModel.Status selectedStatus;
        /// <summary>
        /// SelectedStatus holds the last entry picked through the command; Ignore keeps it out of
        /// the table.
        /// </summary>
        [Ignore]
        public NewIssueViewModel.Status SelectedStatus 
        { 
            get => selectedStatus;
            set
            {
                SetProperty(ref selectedStatus, value);
            } 
        }

        [Ignore, JsonIgnore]
        public ICommand OnStatusSelectedCommand { get; private set; }
        /// <summary>
        /// Invoked through AwaitCommand with a TaskCompletionSource. The task is completed after
        /// the status handling, including when obj is null or the status is unchanged.
        /// </summary>
        void OnStatusSelected(object obj, System.Threading.Tasks.TaskCompletionSource<bool> tcs)
        {
            if (obj != null)
            {
                SelectedStatus = obj as NewIssueViewModel.Status;
                // Writes only when the picked Id differs from the current position, so
                // re-selecting the same status only sets SelectedStatus.
                if (SelectedStatus.Id != SelectedIndex)
                {
                    StatusAbsence = SelectedStatus.Id;
                    // A UTC EditDate and IsToSync set to true mark the row as changed locally; the
                    // Update call then persists them together with the new status.
                    EditDate = DateTime.UtcNow;
                    IsToSync = true;
                    App.LocalDb.Update(this);

                    // The main page is the module's navigation container (MenuUtils).
                    var currentPage = (App.Current.MainPage as NavigationPage)?.CurrentPage;
                    // The message is sent only when the visible page of the main NavigationPage is
                    // a NewAbsenceRequestPage; elsewhere the change is only saved.
                    if (currentPage is NewAbsenceRequestPage)
                        MessagingCenter.Send(this, Evrelor.Constants.MessageKey.ABSENCE_CHANGED);
                }
            }

            // At the end, just set the task to Finished
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// The caller must assign this list for NameAbsenceType to return a name; Ignore keeps it
        /// out of the table.
        /// </summary>
        private List<AbsenceType> listAbsenceType;
        [Ignore]
        public List<AbsenceType> ListAbsenceType 
        {
            get => listAbsenceType;
            set
            {
                SetProperty(ref listAbsenceType, value);
            } 
        }

        public string PropertyIgnore
        {
            get
            {
                // Yields the single name "IsToSync".
                return string.Join(",", new[] { nameof(IsToSync) });
            }
        }

        public Absence()
        {
            // Every instance gets its command here, and the response constructor chains to this
            // one through this().
            OnStatusSelectedCommand = new AwaitCommand(OnStatusSelected);
        }


        /// <summary>
        /// A K that is not blank and parses as a Guid becomes the local primary key; otherwise a
        /// new Guid is generated, so each mapped response still gets an Id.
        /// </summary>
        public Absence(Evrelor.Models.Response.AbsenceResponse response) : this()
        {
            // Id
            if (!string.IsNullOrWhiteSpace(response.K) && Guid.TryParse(response.K, out var id))
            {
                Id = id;
            }
            else
            {
                Id = Guid.NewGuid();
            }

            // ServerId
            ServerId = response.ServerId;

            // FkUserId
            FkUserId = response.FKUserId;

            // AbsenceType
            AbsenceType = response.AbsenceServerId;

            // Code
            Code = response.Code;

            // StatusAbsence
            StatusAbsence = response.Status;

            // ShowHour
            ShowHour = response.InHour;

            // IncludingMorning
            IncludingMorning = response.StartDateType;

            // DateStart
            DateStart = response.StartDate;

            // HourStart
            HourStart = response.StartHour;

            // IncludingAfternoon
            IncludingAfternoon = response.EndDateType;

            // DateEnd
            DateEnd = response.EndDate;

            // HourEnd
            HourEnd = response.EndHour;

            // Comment
            Comment = response.Comment;

            // EditDate
            EditDate = response.SynchronizationDate;

            // IsActif
            IsActif = response.IsActif;

            // FromRequest
            FromRequest = response.FromRequest;
        }

        /// <summary>
        /// Copies the same server fields as the constructor but leaves Id untouched, so the local
        /// primary key survives a refresh. UserId, IsToSync, AbsenceIndex, FkUser, User,
        /// SelectedStatus and ListAbsenceType also keep their current values.
        /// </summary>
        public void UpdateFromResponse(Evrelor.Models.Response.AbsenceResponse response)
        {


            // ServerId
            ServerId = response.ServerId;

            // FkUserId
            FkUserId = response.FKUserId;

            // AbsenceType
            AbsenceType = response.AbsenceServerId;

            // Code
            Code = response.Code;

            // StatusAbsence
            StatusAbsence = response.Status;

            // ShowHour
            ShowHour = response.InHour;

            // IncludingMorning
            IncludingMorning = response.StartDateType;

            // DateStart
            DateStart = response.StartDate;

            // HourStart
            HourStart = response.StartHour;

            // IncludingAfternoon
            IncludingAfternoon = response.EndDateType;

            // DateEnd
            DateEnd = response.EndDate;

            // HourEnd
            HourEnd = response.EndHour;

            // Comment
            Comment = response.Comment;

            // EditDate
            EditDate = response.SynchronizationDate;

            // IsActif
            IsActif = response.IsActif;

            // FromRequest
            FromRequest = response.FromRequest;
        }
    }
}
