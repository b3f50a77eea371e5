/*
 * Searches interventions as the user types or scans a code, and lets each result be opened or have
 * its done status toggled. Each change to the search key cancels any pending search, clears the
 * list and starts a new one after a 500 ms pause; the results are applied on the main thread only
 * if no newer search has started since. Intervention-changed messages from the detail and
 * new-intervention view models only set a flag, and the search reruns when this page appears
 * again. A settings-changed message from the sync service refreshes the page title.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Services;
using TinyMVVM;
using static Evrelor.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using System.ComponentModel;

namespace Evrelor.ViewModels.Interventions
{
    public class SearchInterventionViewModel : BaseViewModel
    {
        /// <summary>
        /// Token source of the newest pending search; each key change cancels it and replaces it.
        /// </summary>
        CancellationTokenSource cts;
        private readonly IInterventionService interventionService;

        /// <summary>
        /// Set by intervention-changed messages and cleared once the search reruns in
        /// ViewIsAppearing.
        /// </summary>
        private bool _interventionChanged;

        #region properties
        /// <summary>
        /// Starts from the current terminology and is reassigned whenever the sync service sends
        /// SETTINGS_CHANGED.
        /// </summary>
        private string titleIntervention = Terminology.GetInterventionName;
        public string TitleIntervention
        {
            get => titleIntervention;
            set => SetProperty(ref titleIntervention, value);
        }

        private ObservableCollection<Intervention> listIntervention = new ObservableCollection<Intervention>();
        public ObservableCollection<Intervention> ListIntervention
        {
            get => listIntervention;
            set => SetProperty(ref listIntervention, value);
        }

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            // The onChanged callback makes a key change, typed or scanned, start a new debounced
            // search.
            set => SetProperty(ref searchKey, value, onChanged: OnsearchKeyChanged);
        }
        #endregion

        #region command
        public ICommand ScanQRCommand { get; set; }

        public ICommand CancelSearchCommand { get; set; }

        public ICommand EditInterventionCommand { get; private set; }

        public ICommand ChangeDoneCommand { get; private set; }
        #endregion

        public SearchInterventionViewModel(IInterventionService interventionService)
        {
            this.interventionService = interventionService;
            // Each AwaitCommand handler gets a TaskCompletionSource and calls TrySetResult on it
            // to mark the command finished.
            EditInterventionCommand = new AwaitCommand<Intervention>(this.EditIntervention);
            CancelSearchCommand = new AwaitCommand(this.CancelSearch);
            ScanQRCommand = new AwaitCommand(this.ScanQR);
            ChangeDoneCommand = new Command<Intervention>(this.ChangeDone);

        }
        public override void OnPageCreated()
        {
            base.OnPageCreated();

            MessagingCenter.Subscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED, this.OnInterventionChanged);
            MessagingCenter.Subscribe<NewInterventionViewModel>(this, MessageKey.INTERVENTION_CHANGED, this.OnInterventionChanged);
            // Removing the handler before adding it keeps a repeated OnPageCreated from
            // registering a second handler for SETTINGS_CHANGED.
            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED, (sender) =>
            {
                // The title is bound to the view, so the update is moved onto the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    TitleIntervention = Terminology.GetInterventionName;
                });
            });
        }
        public override void OnPopped()
        {
            base.OnPopped();
            MessagingCenter.Unsubscribe<InterventionDetailViewModel>(this, MessageKey.INTERVENTION_CHANGED);
            MessagingCenter.Unsubscribe<NewInterventionViewModel>(this, MessageKey.INTERVENTION_CHANGED);
        }

        private void OnInterventionChanged(Object sender)
        {
            // Only a flag is set here, so the search does not run while another page covers this
            // one.
            _interventionChanged = true;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Rerunning with the unchanged key reloads the list so that edits made elsewhere show
            // up.
            if (_interventionChanged)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnsearchKeyChanged();
                    _interventionChanged = false;
                });
            }
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
        }

        private async void ScanQR(object sender, TaskCompletionSource<bool> tcs)
        {
            // The command is marked finished at once and does not wait for the permission prompt
            // or the scan.
            tcs.TrySetResult(true);

            var result = await CameraHelper.CheckCameraPermission();

            if (result)
            {
                var text = await BarcodeHelper.Instance.ScanGeneralBarcode(false);

                if (!string.IsNullOrEmpty(text))
                {
                    // Assigning the key goes through OnsearchKeyChanged, so a scan starts a search
                    // just as typing does.
                    SearchKey = text; ;
                }
            }

        }

        private void OnsearchKeyChanged()
        {
            if (IsDisposing) 
            { 
                return;
            }

            // Cancelling makes the older search's Task.Delay throw, so that search never calls the
            // service.
            cts?.Cancel();

            if (ListIntervention == null)
            {
                ListIntervention = new List<Intervention>().ToObservableCollection();
            }

            // Clearing at once removes the old results while the new search is waiting.
            ListIntervention.Clear();

            cts = new CancellationTokenSource();
            var token = cts.Token;

            Task.Run(async () =>
            {
                // Debounce: if "a" and then "ab" are typed within 500 ms, the search for "a" is
                // cancelled during this delay and only "ab" is searched.
                await Task.Delay(500, token);
                // A blank or whitespace key gives an empty list and skips the service call.
                if (!string.IsNullOrWhiteSpace(SearchKey))
                {
                    var interventions = await interventionService.SearchInterventions(SearchKey, AppSettings.MobileShowNotDone, 0);
                    return interventions;
                }
                else
                {
                    return new List<Intervention>();
                }
            }, token).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The token check also drops a search that finished but was cancelled before
                    // this main-thread callback ran.
                    if (task.Status == TaskStatus.RanToCompletion && !token.IsCancellationRequested)
                    {
                        ListIntervention = task.Result.ToObservableCollection();
                        OnPropertyChanged("ListIntervention");
                    }
                });
            });
        }


        private void EditIntervention(Intervention sender, TaskCompletionSource<bool> tcs)
        {
            // The loading dialog is hidden in the continuation whatever the fetch outcome.
            UserDialogs.Instance.Loading(TranslateExtension.GetValue("message_loading", null)).Show();

            Task.Run(async () =>
            {
                // The full record is fetched again by Id and is not taken from the list row.
                var item = await interventionService.GetIntervention(sender.Id);
                return item;
            }).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.Loading().Hide();
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        try
                        {
                            var parameters = new NavigationParameters
                            {
                                { ContentKey.SELECTED_INTERVENTION, task.Result }
                            };
                            // The search page is popped before the detail page is pushed, so going
                            // back from the detail skips the search page.
                            await CoreMethods.PopViewModel(false, true);
                            await CoreMethods.PushViewModel<InterventionDetailViewModel>(parameters, false, true);
                        }
                        catch (Exception ex)
                        {
                            await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error", null), ex.Message, TranslateExtension.GetValue("ok", null));
                            StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
                        }
                    }
                    else if (task.IsFaulted)
                    {
                        await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error", null), task.Exception.GetBaseException().Message, TranslateExtension.GetValue("ok", null));
                    }
                    // The command is marked finished in every outcome, after any navigation or
                    // alert.
                    tcs.TrySetResult(true);
                });
            });
        }

        /// <summary>
        /// A row's status box: not done becomes done (in progress first when the workspace shows
        /// that status), done becomes not done; the change is kept for the next sync.
        /// </summary>
        private void ChangeDone(Intervention intervention)
        {
            switch ((TodoItemStatus)intervention.IsDone)
            {
                // Worked case: with the toggle setting on, NotDone becomes WillBeDone and the next
                // tap falls to default and gives Done; with the setting off, NotDone goes straight
                // to Done.
                case TodoItemStatus.NotDone when AppSettings.MobileShowToggleProgress:
                    intervention.IsDone = (int)TodoItemStatus.WillBeDone;
                    break;
                case TodoItemStatus.Done:
                    intervention.IsDone = (int)TodoItemStatus.NotDone;
                    break;
                default:
                    intervention.IsDone = (int)TodoItemStatus.Done;
                    break;
            }
            // The row is stamped, flagged for sync and written to the local database before its
            // row and other listeners are notified.
            intervention.EditDate = DateTime.Now;
            intervention.IsToSync = true;
            App.LocalDb.Update(intervention);
            intervention.OnPropertyChanged(nameof(Intervention.IsDone));
            // This view model subscribes only to messages sent by the detail and new-intervention
            // view models, so this message does not set its own _interventionChanged flag.
            MessagingCenter.Send(this, MessageKey.INTERVENTION_CHANGED);
        }

        private async void CancelSearch(object sender, TaskCompletionSource<bool> tcs)
        {
            // The search page is popped before the command is marked finished.
            await CoreMethods.PopViewModel(false, true);
            tcs.TrySetResult(true);
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged -= this.ViewModel_PropertyChanged;
            PropertyChanged += this.ViewModel_PropertyChanged;
        }
    }
}
