using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Interventions;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.InterventionsNotAssigned
{
    /// <summary>
    /// The interventions nobody is assigned to yet (those the menu's badge counts), read from the
    /// local database page by page as the list scrolls; one day at a time when
    /// MobileShowNumberCalendarOnNonAssigned is on. A tapped row opens its detail, where the
    /// user can take it.
    /// </summary>
    public class InterventionsNotAssignedViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows read at a time.
        /// </summary>
        private const int PageSize = 10;

        private readonly IInterventionService interventionService;

        /// <summary>
        /// The last page read was full, so another may follow.
        /// </summary>
        private bool hasMore;
        private bool isLoadingMore;

        /// <summary>
        /// Counts the reloads; a page read before the latest one is dropped.
        /// </summary>
        private int generation;

        private string titleInterventionsNotAssigned;
        public string TitleInterventionsNotAssigned
        {
            get => titleInterventionsNotAssigned;
            set => SetProperty(ref titleInterventionsNotAssigned, value);
        }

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

        public ICommand MapInterventionCommand { get; set; }
        public ICommand GetSyncCommand { get; set; }
        public ICommand BeforeDayCommand { get; set; }
        public ICommand NextDayCommand { get; set; }
        public ICommand LoadMoreInterventionsCommand { get; set; }
        public ICommand GetInterventionsCommand { get; set; }
        public ICommand EditInterventionCommand { get; set; }

        public InterventionsNotAssignedViewModel(IInterventionService interventionService)
        {
            this.interventionService = interventionService;
            MapInterventionCommand = new AwaitCommand(MapIntervention);
            GetSyncCommand = new Command(GetSync);
            BeforeDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(-1));
            NextDayCommand = new Command(() => SelectedDate = SelectedDate.AddDays(1));
            LoadMoreInterventionsCommand = new Command(LoadMoreInterventions);
            GetInterventionsCommand = new Command(GetInterventions);
            EditInterventionCommand = new AwaitCommand<Intervention>(EditIntervention);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            TitleInterventionsNotAssigned = string.Format(TranslateExtension.GetValue("home_menu_title_interventions_not_assigned"), Settings.Terminology.GetInterventionName);
            RegisterMessagingCenter<Services.SyncDataService>(this, INTERVENTION_CHANGED, sender => GetInterventions(null));
            RegisterMessagingCenter<InterventionDetailViewModel>(this, INTERVENTION_CHANGED, sender => GetInterventions(null));
            GetInterventions(null);
        }

        /// <summary>
        /// The day the list shows, or null for every day.
        /// </summary>
        private DateTime? Day => AppSettings.MobileShowNumberCalendarOnNonAssigned ? SelectedDate : (DateTime?)null;

        private async void MapIntervention(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<InterventionMapViewViewModel>(new NavigationParameters { { Constants.ContentKey.LIST_INTERVENTION, ListIntervention } });
            tcs.SetResult(true);
        }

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
            var intervention = await interventionService.GetIntervention(sender.Id);
            if (intervention != null)
            {
                await CoreMethods.PushViewModel<InterventionDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_INTERVENTION, intervention } });
            }
            tcs.SetResult(true);
        }

        /// <summary>
        /// The first page again (pull to refresh, another day, a change elsewhere).
        /// </summary>
        private void GetInterventions(object sender)
        {
            IsBusy = true;
            ReadPage(0, ++generation, page => ListIntervention = page.ToObservableCollection());
        }

        /// <summary>
        /// The next page, after the rows shown, while the last page read was full.
        /// </summary>
        private void LoadMoreInterventions(object sender)
        {
            if (!hasMore || isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            ReadPage(ListIntervention.Count, generation, page =>
            {
                foreach (var intervention in page)
                {
                    ListIntervention.Add(intervention);
                }
            });
        }

        /// <summary>
        /// Reads a page in the background and shows it on the main thread, unless a reload came
        /// since; a failed read keeps the rows shown and stops the paging.
        /// </summary>
        private void ReadPage(int offset, int current, Action<List<Intervention>> show)
        {
            var day = Day;
            Task.Run(() => interventionService.GetInterventionsNotAssigned(day, offset, PageSize)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (current != generation)
                    {
                        return;
                    }
                    var ok = task.Status == TaskStatus.RanToCompletion && task.Result != null;
                    hasMore = ok && task.Result.Count == PageSize;
                    if (ok)
                    {
                        show(task.Result);
                    }
                    isLoadingMore = false;
                    IsBusy = false;
                });
            });
        }
    }
}
