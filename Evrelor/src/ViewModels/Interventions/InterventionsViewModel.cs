/*
 * Drives the interventions list for one day and, when the workspace setting separates them, a
 * second tab of late ones. Every reload goes through GetInterventions. It is called at start, by
 * the day buttons and the picker through SelectedDate's setter, by the refresh command and after a
 * server sync. It is also called whenever the sync service or the detail, new or search screens
 * send INTERVENTION_CHANGED. Reads run on the thread pool and their results are applied on the
 * main thread. Computed visibility and colour properties are re-raised by the setters they depend
 * on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Interventions
{
    /// <summary>
    /// The signed-in user's interventions of the chosen day, read from the local database; a sync
    /// fetches the server's changes and reloads the day.
    /// </summary>
    public class InterventionsViewModel : BaseViewModel
    {
        private readonly IInterventionService interventionService;

        private string titleIntervention;
        public string TitleIntervention
        {
            get => titleIntervention;
            set => SetProperty(ref titleIntervention, value);
        }

        /// <summary>
        /// Dates are kept without a time part (the setter drops it), so the day comparison in
        /// GetInterventions matches exactly.
        /// </summary>
        private DateTime selectedDate = DateTime.Today;
        public DateTime SelectedDate
        {
            get => selectedDate;
            // Picking a date in the picker reloads that day, like the day buttons.
            set => SetProperty(ref selectedDate, value.Date, nameof(SelectedDate), () => GetInterventions(null));
        }

        private ObservableCollection<Intervention> listIntervention = new ObservableCollection<Intervention>();
        public ObservableCollection<Intervention> ListIntervention
        {
            get => listIntervention;
            set => SetProperty(ref listIntervention, value);
        }

        private bool isRefreshingIntervention;
        public bool IsRefreshingIntervention
        {
            get => isRefreshingIntervention;
            set => SetProperty(ref isRefreshingIntervention, value);
        }

        /// <summary>
        /// The late interventions (of earlier days, not done yet), shown in the postponed tab.
        /// </summary>
        private ObservableCollection<Intervention> listPostponeIntervention = new ObservableCollection<Intervention>();
        /// <summary>
        /// The list is replaced, not edited in place, so this setter is where ShowPostponeList and
        /// ShowEmptyPostponeList get raised again.
        /// </summary>
        public ObservableCollection<Intervention> ListPostponeIntervention
        {
            get => listPostponeIntervention;
            set => SetProperty(ref listPostponeIntervention, value, nameof(ListPostponeIntervention), () => OnPropertyChanged(nameof(ShowPostponeList), nameof(ShowEmptyPostponeList)));
        }

        public bool ShowPostponeList => ListPostponeIntervention.Count > 0;

        public bool ShowEmptyPostponeList => !ShowPostponeList;

        /// <summary>
        /// True when the workspace does not split the late interventions into their own tab.
        /// </summary>
        public bool IsOnlyDisplayToday => !AppSettings.DisplayPostponeInterventions;

        public bool ToDayTabVisible => !PostponeTabVisible;

        /// <summary>
        /// The postponed tab is chosen: its list shows instead of the day's.
        /// </summary>
        private bool postponeTabVisible;
        /// <summary>
        /// The other tab's flag and the four tab colours are computed from this one, so they are
        /// all raised here.
        /// </summary>
        public bool PostponeTabVisible
        {
            get => postponeTabVisible;
            set => SetProperty(ref postponeTabVisible, value, nameof(PostponeTabVisible), () => OnPropertyChanged(nameof(ToDayTabVisible),
                nameof(ToDayTabBackgroundColor), nameof(ToDayTabTextColor), nameof(PostponeTabBackgroundColor), nameof(PostponeTabTextColor)));
        }

        /// <summary>
        /// The "+" opens a new intervention for users who may create them (plain users only when
        /// the workspace allows it).
        /// </summary>
        public bool AllowCreateIntervention => Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Create)
            && (!AppSettings.IsUser || AppSettings.AllowInterventionCreationForNormalRole);

        /// <summary>
        /// The chosen tab is blue with white text, the other white with black text.
        /// </summary>
        public Color ToDayTabBackgroundColor => ToDayTabVisible ? Color.FromHex("#3a66c5") : Color.White;

        public Color ToDayTabTextColor => ToDayTabVisible ? Color.White : Color.Black;

        public Color PostponeTabBackgroundColor => PostponeTabVisible ? Color.FromHex("#3a66c5") : Color.White;

        public Color PostponeTabTextColor => PostponeTabVisible ? Color.White : Color.Black;

        public ICommand BeforeDayCommand { get; set; }
        public ICommand NextDayCommand { get; set; }
        public ICommand GetInterventionsCommand { get; set; }
        public ICommand GetSyncCommand { get; set; }
        public ICommand EditInterventionCommand { get; set; }
        public ICommand SearchInterventionCommand { get; set; }
        public ICommand MapInterventionCommand { get; set; }
        public ICommand AddInterventionCommand { get; set; }
        public ICommand ViewToDayTabCommand { get; set; }
        public ICommand ViewPostponeTabCommand { get; set; }

        public InterventionsViewModel(IInterventionService interventionService)
        {
            this.interventionService = interventionService;
            // Both day buttons go through SelectedDate's setter, whose callback reloads the list
            // for the new day.
            BeforeDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(-1));
            NextDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(1));
            GetInterventionsCommand = new Command(GetInterventions);
            GetSyncCommand = new Command(GetSync);
            EditInterventionCommand = new AwaitCommand<Intervention>(EditIntervention);
            SearchInterventionCommand = new Command(async () => await CoreMethods.PushViewModel<SearchInterventionViewModel>());
            // The map page receives the list instance shown at the moment of the tap.
            MapInterventionCommand = new Command(async () => await CoreMethods.PushViewModel<InterventionMapViewViewModel>(new NavigationParameters { { Constants.ContentKey.LIST_INTERVENTION, ListIntervention } }));
            AddInterventionCommand = new Command(async () => await CoreMethods.PushViewModel<NewInterventionViewModel>());
            ViewToDayTabCommand = new Command(() => PostponeTabVisible = false);
            ViewPostponeTabCommand = new Command(() => PostponeTabVisible = true);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            TitleIntervention = Settings.Terminology.GetInterventionName;
            // Four senders are registered for INTERVENTION_CHANGED, and each one reloads the
            // chosen day.
            RegisterMessagingCenter<Services.SyncDataService>(this, INTERVENTION_CHANGED, sender => GetInterventions(null));
            RegisterMessagingCenter<InterventionDetailViewModel>(this, INTERVENTION_CHANGED, sender => GetInterventions(null));
            RegisterMessagingCenter<NewInterventionViewModel>(this, INTERVENTION_CHANGED, sender => GetInterventions(null));
            RegisterMessagingCenter<SearchInterventionViewModel>(this, INTERVENTION_CHANGED, sender => GetInterventions(null));
            GetInterventions(null);
        }

        /// <summary>
        /// Syncs only interventions from the server and reloads the chosen day when the sync
        /// completes; no error handler is passed.
        /// </summary>
        private void GetSync(object sender)
        {
            syncService.SyncFromServer(syncType: Common.SyncType.Intervention,
                onSyncComplete: () => GetInterventions(null),
                onErrorHandler: null);
        }

        /// <summary>
        /// A tapped row opens its intervention's detail, read again with all its relations.
        /// </summary>
        private async void EditIntervention(Intervention sender, TaskCompletionSource<bool> tcs)
        {
            // The row is read again by its local Id. When nothing is found no page opens, and the
            // command is released through tcs either way.
            var intervention = await interventionService.GetIntervention(sender.Id);
            if (intervention != null)
            {
                await CoreMethods.PushViewModel<InterventionDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_INTERVENTION, intervention } });
            }
            tcs.SetResult(true);
        }

        /// <summary>
        /// The day's interventions; with the postponed tab, the late ones go to that tab instead of
        /// today's list.
        /// </summary>
        private void GetInterventions(object sender)
        {
            IsRefreshingIntervention = true;
            // The day is captured now, so the answer can be checked against the day still chosen
            // when it arrives.
            var day = SelectedDate;
            // With the setting on, the late ones come from their own query and fill the postponed
            // tab.
            var separated = AppSettings.DisplayPostponeInterventions;
            if (separated)
            {
                Task.Run(() => interventionService.GetPostponeInterventions()).ContinueWith(task => Device.BeginInvokeOnMainThread(() =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        // A read that did not complete leaves the postponed tab as it was.
                        ListPostponeIntervention = task.Result.ToObservableCollection();
                    }
                }));
            }
            // The second argument is true only when MobileShowNotDone is on and the separate tab
            // is off. Both reads run at the same time and may finish in either order.
            Task.Run(() => interventionService.GetInterventions(day, AppSettings.MobileShowNotDone && !separated, 0)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A failed read keeps the rows shown; a stale answer for another day is dropped.
                    if (task.Status == TaskStatus.RanToCompletion && day == SelectedDate)
                    {
                        // A null answer shows an empty list. Example: Monday is shown and next is
                        // tapped twice; if Tuesday's answer arrives after Wednesday is chosen, day
                        // differs from SelectedDate and it is dropped, while Wednesday's own
                        // reload fills the list.
                        ListIntervention = (task.Result ?? new List<Intervention>()).ToObservableCollection();
                    }
                    // The refreshing flag is cleared after every day read, including failed ones
                    // and stale ones that were dropped.
                    IsRefreshingIntervention = false;
                });
            });
        }
    }
}
