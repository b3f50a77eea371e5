using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Issues
{
    /// <summary>
    /// The issues list (menu id 7): the user's open or closed issues (the two tabs), latest first
    /// or, after the sort button, oldest first. Pull to refresh reads them again, the sync button
    /// syncs; a tapped row opens the issue, the round button (for a user who may create issues)
    /// a new one. The list is read again each time it shows.
    /// </summary>
    public class IssuesViewModel : BaseViewModel
    {
        private readonly IIssueService issueService;

        private bool showClosed;
        private bool oldestFirst;

        private string titleIssue = Settings.Terminology.GetIssueName;
        public string TitleIssue
        {
            get => titleIssue;
            set => SetProperty(ref titleIssue, value);
        }

        private ObservableCollection<Issue> listIssue = new ObservableCollection<Issue>();
        public ObservableCollection<Issue> ListIssue
        {
            get => listIssue;
            set => SetProperty(ref listIssue, value);
        }

        private bool isRefreshing;
        public bool IsRefreshing
        {
            get => isRefreshing;
            set => SetProperty(ref isRefreshing, value);
        }

        // The chosen tab is filled with the primary colour, the other white.
        public Color IssueTabBackgroundColor => showClosed ? Color.White : (Color)Application.Current.Resources["PrimaryColor"];
        public Color IssueTabTextColor => showClosed ? (Color)Application.Current.Resources["PrimaryColor"] : Color.White;
        public Color ClosedTabBackgroundColor => showClosed ? (Color)Application.Current.Resources["PrimaryColor"] : Color.White;
        public Color ClosedTabTextColor => showClosed ? Color.White : (Color)Application.Current.Resources["PrimaryColor"];

        public ICommand SortCommand { get; }
        public ICommand GetSyncCommand { get; }
        public ICommand ViewOpenIssueCommand { get; }
        public ICommand ViewClosedCommand { get; }
        public ICommand GetIssuesCommand { get; }
        public ICommand ViewIssueCommand { get; }
        public ICommand AddIssueCommand { get; }

        public IssuesViewModel(IIssueService issueService)
        {
            this.issueService = issueService;
            SortCommand = new Command(() => { oldestFirst = !oldestFirst; GetIssues(); });
            GetSyncCommand = new Command(GetSync);
            ViewOpenIssueCommand = new Command(() => ShowTab(false));
            ViewClosedCommand = new Command(() => ShowTab(true));
            GetIssuesCommand = new Command(GetIssues);
            ViewIssueCommand = new AwaitCommand<Issue>(ViewIssue);
            AddIssueCommand = new AwaitCommand(AddIssue);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            RegisterMessagingCenter<Services.SyncDataService>(this, MessageKey.SETTINGS_CHANGED, sender => TitleIssue = Settings.Terminology.GetIssueName);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            GetIssues();
        }

        private void ShowTab(bool closed)
        {
            showClosed = closed;
            OnPropertyChanged(nameof(IssueTabBackgroundColor));
            OnPropertyChanged(nameof(IssueTabTextColor));
            OnPropertyChanged(nameof(ClosedTabBackgroundColor));
            OnPropertyChanged(nameof(ClosedTabTextColor));
            GetIssues();
        }

        private void GetSync()
        {
            syncService.SyncFromServer(syncType: Common.SyncType.Issue,
                onSyncComplete: GetIssues,
                onErrorHandler: null);
        }

        private void GetIssues()
        {
            IsRefreshing = true;
            var closed = showClosed;
            var reversed = oldestFirst;
            Task.Run(() => issueService.GetIssues(closed)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A failed read keeps the rows shown; a stale answer for the other tab is dropped.
                    if (task.Status == TaskStatus.RanToCompletion && closed == showClosed)
                    {
                        ListIssue = (reversed ? Enumerable.Reverse(task.Result) : task.Result).ToObservableCollection();
                    }
                    IsRefreshing = false;
                });
            });
        }

        /// <summary>
        /// A tapped row opens its issue, read again with all it shows.
        /// </summary>
        private async void ViewIssue(Issue sender, TaskCompletionSource<bool> tcs)
        {
            var issue = await issueService.GetIssue(sender.Id);
            if (issue != null)
            {
                await CoreMethods.PushViewModel<IssueDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_ISSUE, issue } });
            }
            tcs.SetResult(true);
        }

        private async void AddIssue(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewIssueViewModel>();
            tcs.SetResult(true);
        }
    }
}
