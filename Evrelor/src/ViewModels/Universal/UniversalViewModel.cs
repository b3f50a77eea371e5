/*
 * View model for viewing and editing a single UniversalMi record. InitAsync takes the record from
 * the navigation parameters, or creates an empty one, and loads its relations through the
 * universal service. It then splits the record's nullable dates and string hours into picker-bound
 * DateTime and TimeSpan values plus display strings. Four unfocus commands write the picker values
 * back into the record, with dates formatted as dd/MM/yyyy and hours as hh:mm. Exceptions during
 * loading are logged to the device and are not shown to the user.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.Services;
using Rg.Plugins.Popup.Services;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Universal
{
    public class UniversalViewModel : BaseViewModel
    {

        /// <summary>
        /// Injected through the constructor and used only in InitAsync to fetch the record's
        /// relations.
        /// </summary>
        private readonly IUniversalService universalService;

        public UniversalMi Universal
        {
            get { return universal; }
            set { SetProperty(ref universal, value); }
        }
        public DateTime Date { get { return date; } set { SetProperty(ref date, value); } }
        public string DisplayDate { get { return displayDate; } set { SetProperty(ref displayDate, value); } }
        public DateTime StarDate { get { return starDate; } set { SetProperty(ref starDate, value); } }
        public string DisplayStarDate { get { return displayStarDate; } set { SetProperty(ref displayStarDate, value); } }
        public DateTime EndDate { get { return endDate; } set { SetProperty(ref endDate, value); } }
        public string DisplayEndDate { get { return displayEndDate; } set { SetProperty(ref displayEndDate, value); } }
        public TimeSpan HourStart { get { return hourStart; } set { SetProperty(ref hourStart, value); } }
        public TimeSpan HourEnd { get { return hourEnd; } set { SetProperty(ref hourEnd, value); } }
        public bool IsShowHour { get { return isShowHour; } set { SetProperty(ref isShowHour, value); } }
        public bool IsShowInclure { get { return isShowInclure; } set { SetProperty(ref isShowInclure, value); } }
        public bool IsEnableEdit { get { return isEnableEdit; } set { SetProperty(ref isEnableEdit, value); } }

        public ICommand StartDateUnFocusedCommand { get; private set; }
        public ICommand EndDateUnFocusedCommand { get; private set; }
        public ICommand HourStartUnFocusedCommand { get; private set; }
        public ICommand HourEndUnFocusedCommand { get; private set; }


        private UniversalMi universal;
        private DateTime date = DateTime.Now;
        private string displayDate = "";
        private DateTime starDate = DateTime.Now;
        private string displayStarDate = "";
        private DateTime endDate = DateTime.Now;
        /// <summary>
        /// Unlike the other display strings, this starts as null until InitAsync assigns it.
        /// </summary>
        private string displayEndDate;
        private TimeSpan hourStart = TimeSpan.Zero;
        private TimeSpan hourEnd = TimeSpan.Zero;
        private bool isShowHour;
        private bool isShowInclure;
        /// <summary>
        /// Starts true and is set to false only when InitAsync completes without an exception.
        /// </summary>
        private bool isEnableEdit = true;

        public UniversalViewModel(IUniversalService universalService)
        {
            this.universalService = universalService;
            StartDateUnFocusedCommand = new AwaitCommand(StartDateUnFocused);
            EndDateUnFocusedCommand = new AwaitCommand(EndDateUnFocused);
            HourStartUnFocusedCommand = new AwaitCommand(HourStartUnFocused);
            HourEndUnFocusedCommand = new AwaitCommand(HourEndUnFocused);
        }

        /// <summary>
        /// Because this is async void, the navigation code does not wait for it, so the bound
        /// properties fill in only after the service call returns.
        /// </summary>
        public async override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            try
            {
                // If there are no parameters or no entry under the key, this yields null and a new
                // empty record is used instead of calling the service.
                Universal = parameters?.GetValue<UniversalMi>(ContentKey.SELECTED_UNIVERSAL)?.DeepCopy();
                if (Universal == null)
                    Universal = new UniversalMi();
                else
                    Universal = await universalService.GetUniversalRelation(Universal);

                // A missing date falls back to today, and only the date part is kept. For example,
                // a value at 14:30 becomes midnight of the same day and is shown with a two-digit
                // day and month.
                var dateME = Universal.Date ?? DateTime.Now;
                Date = dateME.Date;
                DisplayDate = dateME.Date.ToString("dd/MM/yyyy");

                var dateStart = Universal.DateStart ?? DateTime.Now;
                StarDate = dateStart.Date;
                DisplayStarDate = dateStart.Date.ToString("dd/MM/yyyy");


                var dateEnd = Universal.DateEnd ?? DateTime.Now;
                EndDate = dateEnd.Date;
                DisplayEndDate = dateEnd.Date.ToString("dd/MM/yyyy");

                // A null or unparsable string leaves hs at zero, so the picker shows 00:00. A
                // value of "08:30" parses to 8 hours and 30 minutes.
                var successHourStart = TimeSpan.TryParse(Universal.HourStart, out TimeSpan hs);
                HourStart = hs;

                var successHourEnd = TimeSpan.TryParse(Universal.HourEnd, out TimeSpan he);
                HourEnd = he;

                // Reads the backing field, which holds the same object that the Universal setter
                // just stored.
                Title = universal.FullInfo;

                IsEnableEdit = false;
            }
            catch (Exception e)
            {
                // Only the stack trace is saved, not the exception message. Properties assigned
                // before the failure keep their values.
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }

        }     

        /// <summary>
        /// Copies the bound start date into the record and refreshes its display text, then
        /// completes the TaskCompletionSource supplied by AwaitCommand so the command can finish.
        /// </summary>
        private void StartDateUnFocused(object value, System.Threading.Tasks.TaskCompletionSource<bool> tcs)
        {
            Universal.DateStart = StarDate;
            DisplayStarDate = StarDate.ToString("dd/MM/yyyy");
            tcs.TrySetResult(true);
        }

        private void EndDateUnFocused(object value, System.Threading.Tasks.TaskCompletionSource<bool> tcs)
        {
            Universal.DateEnd = EndDate;
            DisplayEndDate = EndDate.ToString("dd/MM/yyyy");
            tcs.TrySetResult(true);
        }

        private void HourStartUnFocused(object value, System.Threading.Tasks.TaskCompletionSource<bool> tcs)
        {
            // The hh\:mm format keeps only the hours and minutes components. For example, 9 hours
            // 5 minutes is stored as "09:05", and any days or seconds are dropped.
            Universal.HourStart = HourStart.ToString(@"hh\:mm");
            tcs.TrySetResult(true);
        }

        private void HourEndUnFocused(object value, System.Threading.Tasks.TaskCompletionSource<bool> tcs)
        {
            Universal.HourEnd = HourEnd.ToString(@"hh\:mm");
            tcs.TrySetResult(true);
        }
    }
}
