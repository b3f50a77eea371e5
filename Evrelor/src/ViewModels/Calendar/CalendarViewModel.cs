/*
 * Builds the calendar's appointment list. Absences, universals and interventions come from the
 * injected services, and each item becomes a ScheduleAppointment in that source's own collection.
 * Whenever one source refreshes, ScheduleEvents is cleared and rebuilt from absences,
 * interventions and universals, in that order. Absences and universals load once, from the
 * constructor. Interventions reload when the visible dates change or after a sync, and a
 * cancellation token ensures only the newest load is applied. Each appointment's Notes holds
 * "type|id", which EditIntervention splits to open the matching detail page.
 */
using Acr.UserDialogs;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.ViewModels.Interventions;
using Syncfusion.SfSchedule.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;
using ContentKey = Evrelor.Constants.ContentKey;

namespace Evrelor.ViewModels.Calendar
{
    public class CalendarViewModel : BaseViewModel
    {
        /// <summary>
        /// The combined collection handed to the schedule. It is never edited piecemeal: every
        /// refresh clears it and re-adds all three per-source collections, so one source's reload
        /// does not drop the others.
        /// </summary>
        public ScheduleAppointmentCollection ScheduleEvents { get; set; } = new ScheduleAppointmentCollection();
        /// <summary>
        /// Appointments built from absences only. AddAbsenceToCalendar clears and refills this
        /// collection, and it is copied into ScheduleEvents on every rebuild.
        /// </summary>
        public ScheduleAppointmentCollection AbsenceScheduleEvents { get; set; } = new ScheduleAppointmentCollection();
        /// <summary>
        /// Appointments built from interventions only. setCalendarEvent clears and refills this
        /// collection.
        /// </summary>
        public ScheduleAppointmentCollection InterventionsScheduleEvents { get; set; } = new ScheduleAppointmentCollection();
        /// <summary>
        /// Appointments built from universals only. AddUniversalToCalendar clears and refills this
        /// collection.
        /// </summary>
        public ScheduleAppointmentCollection UniversalScheduleEvents { get; set; } = new ScheduleAppointmentCollection();
        public ICommand GetSyncCommand { get; set; }
        public ICommand OnMonthChanged { get; set; }

        private readonly IServices.IInterventionService interventionService;
        private readonly IServices.IAbsenceService absenceService;
        private readonly IServices.IUniversalService universalService;

        /// <summary>
        /// Backing list for the loaded interventions. setCalendarEvent reads this field directly
        /// when it builds the appointments.
        /// </summary>
        private List<Intervention> listIntervention = new List<Intervention>();
        public List<Intervention> ListIntervention
        {
            get { return listIntervention; }
            set
            {
                // setCalendarEvent is passed as SetProperty's callback, so assigning the list (as
                // GetInterventions does) is what turns interventions into appointments.
                SetProperty(ref listIntervention, value, nameof(ListIntervention), () =>
                {
                    setCalendarEvent();
                });
            }
        }

        /// <summary>
        /// Assigned by AddAbsenceToCalendar and searched by Id in EditIntervention to find the
        /// tapped absence; unlike ListIntervention, assigning it builds no appointments.
        /// </summary>
        private List<Absence> listAbsence = new List<Absence>();
        public List<Absence> ListAbsence
        {
            get { return listAbsence; }
            set { SetProperty(ref listAbsence, value, nameof(ListAbsence)); }
        }

        /// <summary>
        /// Assigned by AddUniversalToCalendar and searched by Id in EditIntervention to find the
        /// tapped universal.
        /// </summary>
        private List<UniversalMi> listUniversals = new List<UniversalMi>();
        public List<UniversalMi> ListUniversals
        {
            get { return listUniversals; }
            set { SetProperty(ref listUniversals, value, nameof(ListUniversals)); }
        }

        /// <summary>
        /// True from the start of GetInterventions until the newest load's continuation runs. While
        /// it is true, EditIntervention ignores taps.
        /// </summary>
        private bool isRefreshingIntervention = false;
        public bool IsRefreshingIntervention
        {
            get { return isRefreshingIntervention; }
            set
            {
                SetProperty(ref isRefreshingIntervention, value, nameof(IsRefreshingIntervention));
            }
        }

        private bool dataChanged = true;

        /// <summary>
        /// Source for the most recent intervention load. Each new load cancels it first, so a
        /// slower earlier load sees its token cancelled and discards its result.
        /// </summary>
        CancellationTokenSource cts;

        /// <summary>
        /// Bounds of the intervention query, set by MonthChanged and read by GetInterventions;
        /// until MonthChanged first runs they keep DateTime's default value.
        /// </summary>
        public DateTime StartDate;
        public DateTime EndDate;

        /// <summary>
        /// "fr" only when AppLanguage is exactly "fr_FR", otherwise "en"; evaluated once when the
        /// view model is built.
        /// </summary>
        public string ScheduleLocale { get; } = AppSettings.AppLanguage.Equals("fr_FR") ? "fr" : "en";

        public ICommand EditInterventionCommand { get; private set; }

        public CalendarViewModel(IServices.IInterventionService interventionService,
            IServices.IAbsenceService absenceService,
            IServices.IUniversalService universalService)
        {
            this.interventionService = interventionService;
            this.absenceService = absenceService;
            this.universalService = universalService;

            OnMonthChanged = new Command<VisibleDatesChangedEventArgs>(MonthChanged);
            GetSyncCommand = new Command(GetSync);
            // AwaitCommand hands EditIntervention a TaskCompletionSource, and the command treats
            // the tap as finished when that source gets its result.
            EditInterventionCommand = new TinyMVVM.AwaitCommand<ScheduleAppointment>(EditIntervention);

            // Both loads start here without being awaited and can finish in either order. Each one
            // rebuilds ScheduleEvents from all three collections, so whichever finishes last still
            // shows both.
            AddAbsenceToCalendar();
            AddUniversalToCalendar();
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        /// <summary>
        /// Loads absences on a worker thread and converts them on the main thread. The try only
        /// covers scheduling the work; a failed fetch leaves the task not RanToCompletion, so the
        /// existing absence appointments stay as they were.
        /// </summary>
        private void AddAbsenceToCalendar()
        {
            try
            {
                Task.Run(async () =>
                {
                    List<Absence> data = await absenceService.GetAbsences(0, 100);
                    return data;
                }).ContinueWith(task =>
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Only a successful, non-null result replaces the absence list and its
                        // appointments.
                        if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                        {
                            AbsenceScheduleEvents.Clear();
                            ListAbsence = task.Result;

                            foreach (Absence absence in ListAbsence)
                            {
                                DateTime absenceStart;
                                DateTime absenceEnd;
                                // Only absences with StatusAbsence equal to 2 and both dates
                                // parseable by DateTime.TryParse are shown; all others are skipped
                                // silently.
                                if (absence.StatusAbsence == 2 &&
                                    DateTime.TryParse(absence.DateStart, out absenceStart) &&
                                    DateTime.TryParse(absence.DateEnd, out absenceEnd))
                                {
                                    // Timed absence: the "H:mm" strings become fractional hours,
                                    // and hours are added to whatever time TryParse produced
                                    // (midnight for a date-only string). For example, "09:15"
                                    // gives 9 + 15/60 = 9.25, so the start is the date plus 9h15.
                                    if (absence.ShowHour == 1 && !string.IsNullOrEmpty(absence.HourStart) && !string.IsNullOrEmpty(absence.HourEnd))
                                    {
                                        string[] hourStart = !string.IsNullOrEmpty(absence.HourStart) ? absence.HourStart.Split(':') : new string[] { };
                                        string[] hourEnd = !string.IsNullOrEmpty(absence.HourEnd) ? absence.HourEnd.Split(':') : new string[] { };
                                        // If either hour string has no colon, no hours are added
                                        // and the appointment keeps the parsed dates' own times.
                                        // int.Parse here throws on non-numeric parts.
                                        if (hourStart.Length > 1 && hourEnd.Length > 1)
                                        {
                                            double startHour = int.Parse(hourStart[0]) + (int.Parse(hourStart[1]) * 1.0) / 60;
                                            // The start is raised to at least StartWorkingHour.
                                            // "07:30" gives 7.5, and with StartWorkingHour at 8
                                            // the 8 wins, so the start becomes date plus 8h.
                                            if (startHour > AppSettings.StartWorkingHour)
                                            {
                                                absenceStart = absenceStart.AddHours(startHour);
                                            }
                                            else
                                            {
                                                absenceStart = absenceStart.AddHours(AppSettings.StartWorkingHour);
                                            }
                                            double endHour = int.Parse(hourEnd[0]) + (int.Parse(hourEnd[1]) * 1.0) / 60;
                                            // The end is capped at EndWorkingHour, so an end later
                                            // than the working day is drawn at the end of the
                                            // working day.
                                            if (endHour < AppSettings.EndWorkingHour)
                                            {
                                                absenceEnd = absenceEnd.AddHours(endHour);
                                            }
                                            else
                                            {
                                                absenceEnd = absenceEnd.AddHours(AppSettings.EndWorkingHour);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Half-day case: same start and end date, with the morning
                                        // and afternoon flags differing. Morning non-zero gives
                                        // StartWorkingHour to 12:00; otherwise it is 12:00 to
                                        // EndWorkingHour.
                                        if (absenceStart == absenceEnd &&
                                            absence.IncludingMorning != absence.IncludingAfternoon)
                                        {
                                            if (absence.IncludingMorning != 0)
                                            {
                                                absenceStart = absenceStart.AddHours(AppSettings.StartWorkingHour);
                                                absenceEnd = absenceEnd.AddHours(12);
                                            }
                                            else
                                            {
                                                absenceStart = absenceStart.AddHours(12);
                                                absenceEnd = absenceEnd.AddHours(AppSettings.EndWorkingHour);
                                            }
                                        }
                                        else
                                        {
                                            // Full days: the first day starts at StartWorkingHour
                                            // and the last day ends at EndWorkingHour. This also
                                            // covers flags that are equal, such as both set.
                                            absenceStart = absenceStart.AddHours(AppSettings.StartWorkingHour);
                                            absenceEnd = absenceEnd.AddHours(AppSettings.EndWorkingHour);
                                        }
                                    }
                                    // Notes carries "absence|" plus the Id, which EditIntervention
                                    // splits to find this absence in ListAbsence again.
                                    ScheduleAppointment ap = new ScheduleAppointment
                                    {
                                        StartTime = absenceStart,
                                        EndTime = absenceEnd,
                                        Subject = "N° " + absence.Code.ToString() + " " + absence.NameAbsenceType,
                                        Color = Color.FromHex("00D600"),
                                        Notes = "absence|" + absence.Id.ToString()
                                    };
                                    AbsenceScheduleEvents.Add(ap);
                                }
                            }
                            // The same rebuild as in the other loaders keeps the order absences,
                            // interventions, universals.
                            ScheduleEvents.Clear();
                            ScheduleEvents.AddRange(AbsenceScheduleEvents);
                            ScheduleEvents.AddRange(InterventionsScheduleEvents);
                            ScheduleEvents.AddRange(UniversalScheduleEvents);
                        }
                    })
                );
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Loads universals on a worker thread, then builds their appointments on the main thread.
        /// As with absences, failures inside the task leave the existing appointments unchanged.
        /// </summary>
        private void AddUniversalToCalendar()
        {
            try
            {
                Task.Run(async () =>
                {
                    List<UniversalMi> data = await universalService.GetAllUniversals();
                    return data;
                }).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                        {
                            UniversalScheduleEvents.Clear();
                            ListUniversals = task.Result;

                            foreach (UniversalMi universal in ListUniversals)
                            {
                                // A missing date falls back to today's date. Only its year, month
                                // and day are used below, because the hours come from HourStart
                                // and HourEnd.
                                DateTime universalStart = universal.DateStart ?? DateTime.Now;
                                DateTime universalEnd = universal.DateEnd ?? DateTime.Now;
                                string hourStart = universal.HourStart;
                                string hourEnd = universal.HourEnd;
                                // Hour strings are split on ':'. Any missing or non-numeric part
                                // stays 0, so "14:30" gives 14:30, "9" gives 09:00, and an empty
                                // string gives 00:00.
                                string[] tempSplittedStart = !string.IsNullOrEmpty(hourStart) ? hourStart.Split(':') : new string[] { };
                                string[] tempSplittedEnd = !string.IsNullOrEmpty(hourEnd) ? hourEnd.Split(':') : new string[] { };
                                int HStart = 0;
                                int MStart = 0;
                                int HEnd = 0;
                                int MEnd = 0;
                                if (tempSplittedStart != null && tempSplittedStart.Count() > 0 && int.TryParse(tempSplittedStart[0], out int val))
                                {
                                    HStart = val;
                                }
                                if (tempSplittedStart != null && tempSplittedStart.Count() > 1 && int.TryParse(tempSplittedStart[1], out val))
                                {
                                    MStart = val;
                                }
                                if (tempSplittedEnd != null && tempSplittedEnd.Count() > 0 && int.TryParse(tempSplittedEnd[0], out val))
                                {
                                    HEnd = val;
                                }
                                if (tempSplittedEnd != null && tempSplittedEnd.Count() > 1 && int.TryParse(tempSplittedEnd[1], out val))
                                {
                                    MEnd = val;
                                }
                                // Start and end are rebuilt from the date parts plus the parsed
                                // hour and minute, with seconds fixed at 0. Notes uses the
                                // "universal|" prefix to route taps.
                                ScheduleAppointment ap = new ScheduleAppointment
                                {
                                    StartTime = new DateTime(universalStart.Year, universalStart.Month, universalStart.Day, HStart, MStart, 0),
                                    EndTime = new DateTime(universalEnd.Year, universalEnd.Month, universalEnd.Day, HEnd, MEnd, 0),
                                    Subject = universal.FullInfo,
                                    Color = Color.Violet,
                                    Notes = "universal|" + universal.Id.ToString()
                                };
                                UniversalScheduleEvents.Add(ap);
                            }
                            ScheduleEvents.Clear();
                            ScheduleEvents.AddRange(AbsenceScheduleEvents);
                            ScheduleEvents.AddRange(InterventionsScheduleEvents);
                            ScheduleEvents.AddRange(UniversalScheduleEvents);
                        }
                    });
                }
                );
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Routes a tapped appointment by the "type|id" in its Notes. Universals and absences are
        /// found in the lists already loaded. Interventions are fetched fresh by Id under a loading
        /// dialog. A malformed Notes value (no '|', or an id that is not a Guid) throws into the
        /// outer catch, which only writes the message to the console.
        /// </summary>
        private async void EditIntervention(ScheduleAppointment scheduleEvent, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // Taps during an intervention refresh, or with no appointment, complete the
                // command at once without navigating.
                if (IsRefreshingIntervention || scheduleEvent == null)
                {
                    tcs.SetResult(true);
                    return;
                }
                var vals = scheduleEvent.Notes.Split('|');
                var scheduleEventType = vals[0];
                var id = new Guid(vals[1]);


                if (scheduleEventType.Equals("universal"))
                {
                    try
                    {
                        // Find returns null when no loaded universal has that Id, and that null is
                        // passed on to the page as it is.
                        UniversalMi selectedItem = ListUniversals.Find(u => u.Id.Equals(id));
                        NavigationParameters param = new NavigationParameters();
                        param.Add(ContentKey.SELECTED_UNIVERSAL, selectedItem);
                        await CoreMethods.PushViewModel<Universal.UniversalViewModel>(param);
                    }
                    catch (Exception ex)
                    {
                        await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), ex.Message, TranslateExtension.GetValue("ok"));
                        StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                    }
                    finally
                    {

                        // Completed in finally, so the command finishes whether navigation
                        // succeeded or raised an alert.
                        tcs.TrySetResult(true);
                    }
                }
                else if (scheduleEventType.Equals("absence"))
                {
                    try
                    {
                        // As with universals, a missing Id yields null, which is passed on.
                        Absence selectedItem = ListAbsence.Find(a => a.Id.Equals(id));
                        NavigationParameters param = new NavigationParameters();
                        param.Add(ContentKey.SELECTED_ABSENCE, selectedItem);
                        // The absence page is opened with EditMode.Modify so it edits the selected
                        // absence.
                        param.Add(ContentKey.ABSENCE_MODE, Common.EditMode.Modify);
                        await CoreMethods.PushViewModel<Absences.NewAbsenceRequestViewModel>(param);
                    }
                    catch (Exception ex)
                    {
                        await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), ex.Message, TranslateExtension.GetValue("ok"));
                        StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                    }
                    finally
                    {
                        tcs.TrySetResult(true);
                    }
                }
                else if (scheduleEventType.Equals("intervention"))
                {
                    // The loading dialog is shown before the fetch and hidden first thing in the
                    // continuation, for every outcome.
                    UserDialogs.Instance.Loading(TranslateExtension.GetValue("message_loading")).Show();

                    // The fetch runs off the main thread; navigation and alerts are marshalled
                    // back with BeginInvokeOnMainThread.
                    Task.Run(async () =>
                    {
                        Intervention data = await interventionService.GetIntervention(id);
                        return data;
                    }).ContinueWith(task =>
                    {
                        Device.BeginInvokeOnMainThread(async () =>
                        {
                            UserDialogs.Instance.Loading().Hide();
                            // On success the result is passed to the detail page as it is, with no
                            // null check.
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                try
                                {
                                    NavigationParameters param = new NavigationParameters();
                                    param.Add(ContentKey.SELECTED_INTERVENTION, task.Result);
                                    await CoreMethods.PushViewModel<InterventionDetailViewModel>(param);
                                }
                                catch (Exception ex)
                                {
                                    await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), ex.Message, TranslateExtension.GetValue("ok"));
                                    StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                                }
                            }
                            else if (task.IsFaulted == true)
                            {
                                await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), task.Exception.GetBaseException().Message, TranslateExtension.GetValue("ok"));
                            }
                            // Reached for every outcome of the fetch, so the command ends even
                            // when navigation fails.
                            tcs.TrySetResult(true);
                        });
                    });
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
        }

        /// <summary>
        /// Pads the visible range by two weeks on each side and reloads interventions. For visible
        /// dates 1 April to 30 April, StartDate is 18 March 00:00:00 and EndDate is 14 May
        /// 23:59:59. The first and last visible dates are taken as the bounds.
        /// </summary>
        private void MonthChanged(VisibleDatesChangedEventArgs obj)
        {
            DateTime min = obj.visibleDates.First();
            DateTime max = obj.visibleDates.Last();
            StartDate = new DateTime(min.Year, min.Month, min.Day, 0, 0, 0).AddDays(-14);
            EndDate = new DateTime(max.Year, max.Month, max.Day, 23, 59, 59).AddDays(14);
            GetInterventions(null);
        }

        /// <summary>
        /// Rebuilds the intervention appointments from listIntervention, then rebuilds
        /// ScheduleEvents. An exception is logged, and it leaves the collections however far the
        /// loop got.
        /// </summary>
        private void setCalendarEvent()
        {
            try
            {
                InterventionsScheduleEvents.Clear();
                foreach (var intervent in listIntervention)
                {

                    // A missing date falls back to today's date; only its year, month and day are
                    // used.
                    DateTime startPlanningDate = intervent.PlanningDateStart ?? DateTime.Now;
                    DateTime endPlanningDate = intervent.PlanningDateEnd ?? DateTime.Now;
                    DateTime startDoneDate = intervent.DoneDateStart ?? DateTime.Now;
                    DateTime endDoneDate = intervent.DoneDateEnd ?? DateTime.Now;
                    string startPlanningHour = intervent.PlanningHourStart;
                    string endPlanningHour = intervent.PlanningHourEnd;
                    string startDoneHour = intervent.DoneHourStart;
                    string endDoneHour = intervent.DoneHourEnd;
                    // A done intervention uses its done dates and hours; any other one uses its
                    // planning dates and hours.
                    DateTime displayStart = (intervent.IsDone == (int)TodoItemStatus.Done ? startDoneDate : startPlanningDate);
                    DateTime displayEnd = (intervent.IsDone == (int)TodoItemStatus.Done ? endDoneDate : endPlanningDate);
                    // An empty hour string falls back to AppSettings.starthourString or
                    // endhourString. Parts are then parsed as below, so "08:30" gives HStart 8 and
                    // MStart 30, and an unparseable part stays 0.
                    string[] tempSplittedStart = string.IsNullOrEmpty(intervent.IsDone == (int)TodoItemStatus.Done ? startDoneHour : startPlanningHour) ? AppSettings.starthourString.Split(':') : (intervent.IsDone == (int)TodoItemStatus.Done ? startDoneHour : startPlanningHour).Split(':');
                    string[] tempSplittedEnd = string.IsNullOrEmpty(intervent.IsDone == (int)TodoItemStatus.Done ? endDoneHour : endPlanningHour) ? AppSettings.endhourString.Split(':') : (intervent.IsDone == (int)TodoItemStatus.Done ? endDoneHour : endPlanningHour).Split(':');
                    int HStart = 0;
                    int MStart = 0;
                    int HEnd = 0;
                    int MEnd = 0;
                    if (tempSplittedStart != null && tempSplittedStart.Count() > 0 && int.TryParse(tempSplittedStart[0], out int val))
                    {
                        HStart = val;
                    }
                    if (tempSplittedStart != null && tempSplittedStart.Count() > 1 && int.TryParse(tempSplittedStart[1], out val))
                    {
                        MStart = val;
                    }
                    if (tempSplittedEnd != null && tempSplittedEnd.Count() > 0 && int.TryParse(tempSplittedEnd[0], out val))
                    {
                        HEnd = val;
                    }
                    if (tempSplittedEnd != null && tempSplittedEnd.Count() > 1 && int.TryParse(tempSplittedEnd[1], out val))
                    {
                        MEnd = val;
                    }
                    // These strings use the fixed "MM/dd/yyyy HH:mm" format and appear only in the
                    // subject, and only when CalendarShowInterventionHour is on.
                    string strStart = new DateTime(displayStart.Year, displayStart.Month, displayStart.Day, HStart, MStart, 0).ToString("MM/dd/yyyy HH:mm");
                    string strEnd = new DateTime(displayEnd.Year, displayEnd.Month, displayEnd.Day, HEnd, MEnd, 0).ToString("MM/dd/yyyy HH:mm");
                    // The subject is optional LegalTitle plus " - ", then the client title, then
                    // an optional " - start to end". A transparent or white category colour is
                    // replaced by a fixed blue so the appointment stays visible.
                    ScheduleAppointment ap = new ScheduleAppointment
                    {
                        StartTime = new DateTime(displayStart.Year, displayStart.Month, displayStart.Day, HStart, MStart, 0),
                        EndTime = new DateTime(displayEnd.Year, displayEnd.Month, displayEnd.Day, HEnd, MEnd, 0),
                        Subject = (AppSettings.CalendarShowInterventionCode ? intervent.LegalTitle + " - " : "") + intervent.Client?.Title + (AppSettings.CalendarShowInterventionHour ? " - " + strStart + " to " + strEnd : ""),
                        Color = (intervent.CategoryColor == Color.Transparent || intervent.CategoryColor == Color.White) ? Color.FromHex("72A8C3") : intervent.CategoryColor,
                        Notes = "intervention|" + intervent.Id.ToString()
                    };
                    InterventionsScheduleEvents.Add(ap);
                }
                ScheduleEvents.Clear();
                ScheduleEvents.AddRange(AbsenceScheduleEvents);
                ScheduleEvents.AddRange(InterventionsScheduleEvents);
                ScheduleEvents.AddRange(UniversalScheduleEvents);
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        /// <summary>
        /// Subscribes on page creation and unsubscribes in OnPopped below; the two must stay paired
        /// so this view model gets INTERVENTION_CHANGED only while its page is on the stack.
        /// </summary>
        public override void OnPageCreated()
        {
            base.OnPageCreated();

            MessagingCenter.Subscribe<InterventionDetailViewModel>(this, INTERVENTION_CHANGED, OnInterventionChanged);
        }

        public override void OnPopped()
        {
            base.OnPopped();

            MessagingCenter.Unsubscribe<InterventionDetailViewModel>(this, INTERVENTION_CHANGED);
        }

        /// <summary>
        /// The handler removes itself before the switch and re-adds itself after it, so a property
        /// set inside the switch does not re-enter it.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            PropertyChanged -= ViewModel_PropertyChanged;

            switch (e.PropertyName)
            {
                case "Messages":
                    break;
            }
            PropertyChanged += ViewModel_PropertyChanged;
        }

        /// <summary>
        /// An intervention has been changed, mark the data as changed
        /// </summary>
        private void OnInterventionChanged(object sender)
        {
            // Only the flag is set here; no reload is started.
            dataChanged = true;
        }

        /// <summary>
        /// Syncs interventions from the server, then reloads the current StartDate to EndDate
        /// window through GetInterventions. No error handler is passed.
        /// </summary>
        private void GetSync(object sender)
        {
            syncService.SyncFromServer(syncType: Common.SyncType.Intervention,
                 onSyncComplete: () =>
                 {
                     GetInterventions(null);
                 },
                 onErrorHandler: null);
        }

        /// <summary>
        /// Loads interventions for StartDate to EndDate and applies only the newest request. For
        /// example, if the month is swiped twice quickly, the first continuation sees its token
        /// cancelled and returns without touching the list, the loader or the refresh flag, leaving
        /// those to the second one.
        /// </summary>
        private void GetInterventions(object sender)
        {
            // Once the view model is disposing, no load starts and nothing is shown.
            if (IsDisposing) return;
            try
            {
                IsRefreshingIntervention = true;
                if (cts != null)
                {
                    // The earlier token is cancelled before the new source is made, so any
                    // continuation still pending from an older call returns early.
                    cts.Cancel();
                }
                UserDialogs.Instance.Loading(TranslateExtension.GetValue("message_loading")).Show();

                cts = new CancellationTokenSource();
                var ct = cts.Token;
                Task.Run(async () =>
                {
                    List<Intervention> data = await interventionService.GetInterventionsByWeek(StartDate, EndDate, AppSettings.MobileShowNotDone, 0);
                    return data;
                }, ct).ContinueWith(task =>
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Checked on the main thread, so a result arriving after a newer request
                        // has started is dropped even if its fetch completed.
                        if (ct.IsCancellationRequested) return;
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            // A null result becomes an empty list, so the setter's callback clears
                            // the intervention appointments instead of failing.
                            ListIntervention = task.Result ?? new List<Intervention>();
                        }
                        // This runs for every outcome of the latest load, including a faulted one. The
                        // loader is hidden and the refresh flag cleared, while ListIntervention
                        // keeps its previous value.
                        UserDialogs.Instance.Loading().Hide();
                        IsRefreshingIntervention = false;
                    })
                );
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }
    }
}
