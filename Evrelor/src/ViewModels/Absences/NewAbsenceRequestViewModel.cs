/*
 * Backs the page that creates or edits one absence request. InitAsync takes the mode from the
 * navigation parameters, then either spreads a stored absence over the date, hour and visibility
 * properties or builds a new one in AddAbsence. Each unfocus command copies a picker value into
 * the Absence's string fields, and OnSaveAbsence reads those strings, not the picker properties.
 * Saving validates the period, writes the row to the local database and sends ABSENCE_CHANGED
 * before leaving the page.
 */
using Evrelor.Common;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Absences
{
    public class NewAbsenceRequestViewModel : BaseViewModel
    {
        #region Local Variable
        EditMode editMode;
        private Absence absence;
        /// <summary>
        /// Both dates start at the current date and time, and both hours at zero, until InitAsync
        /// loads a stored absence.
        /// </summary>
        private DateTime starDate = DateTime.Now;
        private string displayStarDate = "";
        private string displayEndDate;
        private DateTime endDate = DateTime.Now;
        private TimeSpan hourStart = TimeSpan.Zero;
        private TimeSpan hourEnd = TimeSpan.Zero;

        /// <summary>
        /// Only one of the hour pickers and the Inclure option is shown at a time, chosen from the
        /// absence's ShowHour.
        /// </summary>
        private bool isShowHour;
        private bool isShowInclure;
        /// <summary>
        /// True by default. InitAsync may clear it for a stored absence, and OnSaveAbsence then
        /// saves nothing.
        /// </summary>
        private bool isEnableEdit = true;
        #endregion

        #region Properties
        public EditMode EditMode
        {
            get => editMode;
            set => SetProperty(ref editMode, value);
        }

        public Absence Absence
        {
            get => absence;
            set => SetProperty(ref absence, value);
        }

        public DateTime StarDate
        {
            get => starDate;
            set => SetProperty(ref starDate, value);
        }

        public string DisplayStarDate
        {
            get => displayStarDate;
            set => SetProperty(ref displayStarDate, value);
        }

        public DateTime EndDate
        {
            get => endDate;
            set => SetProperty(ref endDate, value);
        }

        public string DisplayEndDate
        {
            get => displayEndDate;
            set => SetProperty(ref displayEndDate, value);
        }

        public TimeSpan HourStart
        {
            get => hourStart;
            set => SetProperty(ref hourStart, value);
        }

        public TimeSpan HourEnd
        {
            get => hourEnd;
            set => SetProperty(ref hourEnd, value);
        }

        public bool IsShowHour
        {
            get => isShowHour;
            set => SetProperty(ref isShowHour, value);
        }

        public bool IsShowInclure
        {
            get => isShowInclure;
            set => SetProperty(ref isShowInclure, value);
        }

        public bool IsEnableEdit
        {
            get => isEnableEdit;
            set => SetProperty(ref isEnableEdit, value);
        }
        #endregion

        #region Command
        public System.Windows.Input.ICommand StartDateUnFocusedCommand { get; private set; }
        public System.Windows.Input.ICommand EndDateUnFocusedCommand { get; private set; }
        public System.Windows.Input.ICommand HourStartUnFocusedCommand { get; private set; }
        public System.Windows.Input.ICommand HourEndUnFocusedCommand { get; private set; }
        public System.Windows.Input.ICommand SaveAbsenceCommand { get; private set; }
        #endregion
        public NewAbsenceRequestViewModel()
        {

            StartDateUnFocusedCommand = new AwaitCommand(StartDateUnFocused);
            EndDateUnFocusedCommand = new AwaitCommand(EndDateUnFocused);
            HourStartUnFocusedCommand = new AwaitCommand(HourStartUnFocused);
            HourEndUnFocusedCommand = new AwaitCommand(HourEndUnFocused);
            SaveAbsenceCommand = new AwaitCommand(OnSaveAbsence);
        }

        #region Method
        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            try
            {
                EditMode = parameters?.GetValue<EditMode>(ContentKey.ABSENCE_MODE) ?? EditMode.New;
                if (EditMode == EditMode.Modify)
                {
                    Absence = parameters?.GetValue<Absence>(ContentKey.SELECTED_ABSENCE);

                    // A Modify navigation without an absence falls back to a fresh one from
                    // AddAbsence, so the reads below have an object.
                    if (Absence == null)
                    {
                        AddAbsence();
                    }

                    // Admins can always edit; anyone else only while StatusAbsence is neither 2
                    // nor 3.
                    IsEnableEdit = AppSettings.IsAdmin || (Absence.StatusAbsence != 2 && Absence.StatusAbsence != 3);

                    // ShowHour 1 shows the hour pickers and hides Inclure; any other value does
                    // the reverse.
                    if (Absence.ShowHour == 1)
                    {
                        IsShowHour = true;
                        IsShowInclure = false;
                    }
                    else
                    {
                        IsShowHour = false;
                        IsShowInclure = true;
                    }

                    // Only the date part is kept. A string that fails to parse leaves the picker
                    // and its display text as they were.
                    if (DateTime.TryParse(Absence.DateStart, out DateTime dateTime1))
                    {
                        StarDate = dateTime1.Date;
                        DisplayStarDate = dateTime1.Date.ToString("dd/MM/yyyy");
                    }

                    if (DateTime.TryParse(Absence.DateEnd, out DateTime dateTime2))
                    {
                        EndDate = dateTime2.Date;
                        DisplayEndDate = dateTime2.Date.ToString("dd/MM/yyyy");
                    }


                    // A failed parse leaves the out value at TimeSpan.Zero, so a missing or bad
                    // hour shows as 00:00.
                    var parse = TimeSpan.TryParse(Absence.HourStart, out TimeSpan timeSpan1);

                    HourStart = timeSpan1;

                    var parse1 = TimeSpan.TryParse(Absence.HourEnd, out TimeSpan timeSpan2);

                    HourEnd = timeSpan2;


                }
                else
                {
                    AddAbsence();
                }


                // A stored absence is titled by its LegalTitle when that is not blank, and
                // otherwise by the localised modify text. A new one always gets the add text.
                Title = EditMode == EditMode.Modify ? (!string.IsNullOrWhiteSpace(Absence.LegalTitle) ? Absence.LegalTitle : "text_modify_an_absence".GetValue()) : "text_add_an_absence".GetValue();
            }
            catch (Exception e3)
            {
                // The failure is only logged. Fields set before it keep their values and the page
                // stays open.
                StorageHelper.SaveLogToDevice("CRASH App:" + e3.StackTrace);
            }
        }

        /// <summary>
        /// Builds a new, active, to-be-synced absence owned by the current user and fills its
        /// absence-type list. Each user lookup loads the whole User table and keeps the first
        /// active row whose ServerId equals the current user's id, or null.
        /// </summary>
        private void AddAbsence()
        {
            this.Absence = new Absence
            {
                Id = Guid.NewGuid(),
                UserId = CurrentUser.Id,
                FkUserId = CurrentUser.Id,
                IsActif = 1,
                IsToSync = true,
            };
            this.Absence.User = App.LocalDb.Table<User>().ToList().FirstOrDefault(user => user.ServerId == this.Absence.UserId && user.IsActif == 1);
            this.Absence.FkUser = App.LocalDb.Table<User>().ToList().FirstOrDefault(user => user.ServerId == this.Absence.UserId && user.IsActif == 1);

            // Only the current user's active types are offered. Each gets Index set to its
            // position, which OnSaveAbsence maps back to a ServerId. AbsenceIndex is set here only
            // when a type's ServerId equals the absence's current AbsenceType.
            var listAbsenceType = App.LocalDb.Table<AbsenceType>().ToList().FindAll((ab) => { return ab.UserId == CurrentUser.Id && ab.IsActif == 1; }).ToList();
            if (listAbsenceType != null)
            {
                for (int i = 0; i < listAbsenceType.Count; i++)
                {
                    listAbsenceType[i].Index = i;
                    // The field absence and the Absence property hold the same object, since the
                    // property's setter assigns the field.
                    if (listAbsenceType[i].ServerId == absence.AbsenceType)
                    {
                        absence.AbsenceIndex = i;
                    }
                }
            }
            else
            {
                listAbsenceType = new List<AbsenceType>();
            }
            absence.ListAbsenceType = listAbsenceType;

            if (Absence.ShowHour == 1)
            {
                IsShowHour = true;
                IsShowInclure = false;
            }
            else
            {
                IsShowHour = false;
                IsShowInclure = true;
            }

        }

        /// <summary>
        /// The unfocus handlers store dates as yyyy-MM-dd in the record and as dd/MM/yyyy for
        /// display; OnSaveAbsence re-parses the stored form.
        /// </summary>
        private void StartDateUnFocused(object value, TaskCompletionSource<bool> tcs)
        {
            Absence.DateStart = $"{StarDate:yyyy-MM-dd}";
            DisplayStarDate = $"{StarDate:dd/MM/yyyy}";
            tcs.TrySetResult(true);
        }

        private void EndDateUnFocused(object value, TaskCompletionSource<bool> tcs)
        {
            Absence.DateEnd = $"{EndDate:yyyy-MM-dd}";
            DisplayEndDate = $"{EndDate:dd/MM/yyyy}";
            tcs.TrySetResult(true);
        }

        private void HourStartUnFocused(object value, TaskCompletionSource<bool> tcs)
        {
            // hh keeps only the hours of the day, so 9 hours 30 minutes is stored as 09:30.
            Absence.HourStart = $"{HourStart:hh\\:mm}";
            tcs.TrySetResult(true);
        }

        private void HourEndUnFocused(object value, TaskCompletionSource<bool> tcs)
        {
            Absence.HourEnd = $"{HourEnd:hh\\:mm}";
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// Validates the period, maps the picked type index to its ServerId, stores the absence and
        /// returns to the list. Validation failures complete the source with false first; the
        /// TrySetResult(true) in finally then has no effect, since a TaskCompletionSource keeps
        /// only its first result.
        /// </summary>
        private async void OnSaveAbsence(object sender, TaskCompletionSource<bool> tcs)
        {
            // A read-only absence is left unsaved, and the command completes at once.
            if (!IsEnableEdit)
            {
                tcs.TrySetResult(true);
                return;
            }

            try
            {
                // Rejected when either date is empty.
                if (string.IsNullOrEmpty(Absence.DateStart) || string.IsNullOrEmpty(Absence.DateEnd))
                {
                    await CoreMethods.DisplayAlert("error".GetValue(), "alert_message_set_date_error".GetValue(), "ok".GetValue());
                    tcs.TrySetResult(false);
                    return;
                }

                // A failed parse here leaves DateTime.MinValue; hours that fail to parse count as
                // zero.
                DateTime.TryParse(Absence.DateStart, out DateTime starDate);
                DateTime.TryParse(Absence.DateEnd, out DateTime endDate);

                var hourStart = TimeSpan.Zero;
                var hourStartParse = TimeSpan.TryParse(Absence.HourStart, out TimeSpan hourStart1);
                if (hourStartParse)
                {
                    hourStart = hourStart1;
                }


                var hourEnd = TimeSpan.Zero;
                var hourEndParse = TimeSpan.TryParse(Absence.HourEnd, out TimeSpan hourEnd1);
                if (hourEndParse)
                {
                    hourEnd = hourEnd1;
                }

                // An end date before the start is refused. When hours are shown, the same day with
                // an earlier end hour is refused too: start 14:00 with end 09:00 fails, while
                // equal hours pass. Without hours, any same-day pair passes.
                if ((endDate.Date < starDate.Date) || (Absence.ShowHour == 1 && endDate.Date == starDate.Date && hourEnd < hourStart))
                {
                    await CoreMethods.DisplayAlert("error".GetValue(), "alert_message_set_end_date_error".GetValue(), "ok".GetValue());
                    tcs.TrySetResult(false);
                    return;
                }

                // The first type whose Index equals AbsenceIndex gives AbsenceType; with no match,
                // AbsenceType keeps its value.
                foreach (var absenceType in Absence.ListAbsenceType)
                {
                    if (absenceType.Index == this.Absence.AbsenceIndex)
                    {
                        this.Absence.AbsenceType = absenceType.ServerId;
                        break;
                    }
                }

                Absence.FromRequest = 1;

                // Both branches stamp the UTC edit time and mark the row for sync. A new absence
                // is inserted or replaced by key, and a stored one is updated.
                if (EditMode == EditMode.New)
                {
                    Absence.EditDate = DateTime.UtcNow;
                    Absence.IsToSync = true;
                    App.LocalDb.InsertOrReplace(Absence);
                }
                else
                {
                    Absence.EditDate = DateTime.UtcNow;
                    Absence.IsToSync = true;

                    App.LocalDb.Update(Absence);
                }

                // AbsencesViewModel registers for this message with this type as sender and
                // reloads its list on its next appearance.
                MessagingCenter.Send(this, MessageKey.ABSENCE_CHANGED);

                await CoreMethods.PopViewModel();
            }
            catch (Exception e)
            {
                // On any failure the local database rollback runs, the error is shown and logged,
                // and the page stays open.
                App.LocalDb.Rollback();

                await CoreMethods.DisplayAlert("error".GetValue(), e.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }

        #endregion
    }
}
