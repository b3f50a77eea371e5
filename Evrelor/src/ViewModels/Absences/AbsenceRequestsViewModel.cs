/*
 * Lists absence requests and keeps the list current in three ways: scrolling appends pages of 20,
 * a debounced search replaces the whole collection, and change messages mark the list stale so it
 * reloads the next time the view appears. Background fetches run through Task.Run, and their
 * continuations move back to the main thread before touching ListAbsence. LoadMoreAbsence hands
 * off to SearchAbsence whenever there is search text, and both read SearchText to decide whether
 * paging is allowed. Adding or opening an absence navigates to NewAbsenceRequestViewModel in New
 * or Modify mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Common;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Absences
{
    public class AbsenceRequestsViewModel : BaseViewModel
    {
        private readonly IAbsenceService absenceService;

        /// <summary>
        /// Starts true so the first appearance loads the list; the message handlers set it again,
        /// and ViewIsAppearing clears it once a reload has started, not when that reload finishes.
        /// </summary>
        private bool isAbsenceChanged = true;
        private ObservableCollection<Absence> listAbsence = new ObservableCollection<Absence>();
        /// <summary>
        /// Belongs to the pending search; each SearchAbsence call cancels the previous one, so only
        /// the latest query can replace the list.
        /// </summary>
        private CancellationTokenSource cts;

        public ObservableCollection<Absence> ListAbsence
        {
            get { return listAbsence; }
            set { SetProperty(ref listAbsence, value); }
        }

        public string searchText = "";
        public string SearchText
        {
            get { return searchText; }
            set { SetProperty(ref searchText, value); }
        }

        public ICommand GetSyncCommand { get; set; }

        public ICommand LoadMoreAbsenceCommand { get; set; }

        public ICommand SearchAbsenceCommand { get; set; }

        public ICommand AddAbsenceCommand { get; set; }

        public ICommand ViewAbsenceCommand { get; set; }

        public ICommand ScanQRCommand { get; set; }

        /// <summary>
        /// Handlers wrapped in AwaitCommand take a TaskCompletionSource, and each one resolves it
        /// on every exit path, including errors.
        /// </summary>
        public AbsenceRequestsViewModel(IAbsenceService absenceService)
        {
            this.absenceService = absenceService;

            GetSyncCommand = new Command(GetSync);
            LoadMoreAbsenceCommand = new Command(LoadMoreAbsence); 
            SearchAbsenceCommand = new Command<string>(SearchAbsence);
            AddAbsenceCommand = new AwaitCommand(AddAbsence);
            ViewAbsenceCommand = new AwaitCommand<Absence>(ViewAbsence); 
            ScanQRCommand = new AwaitCommand(ScanQR);
        }


        /// <summary>
        /// Both registrations use one key but differ in sender type, so a change published by the
        /// request editor or with an Absence as sender only sets the stale flag; the reload waits
        /// until the page appears again.
        /// </summary>
        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);

            RegisterMessagingCenter<NewAbsenceRequestViewModel>(this, MessageKey.ABSENCE_CHANGED, OnAbsenceChanged);

            RegisterMessagingCenter<Absence>(this, MessageKey.ABSENCE_CHANGED, OnAbsenceChanged);
        }
          
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            if (isAbsenceChanged)
            {
                // When there is search text, LoadMoreAbsence(null) hands off to SearchAbsence, so
                // the list stays empty through the 250 ms delay and the fetch until the results
                // replace it.
                ListAbsence.Clear();
                LoadMoreAbsence(null);
                isAbsenceChanged = false;
            }
        }

        private void OnAbsenceChanged(object sender)
        {
            isAbsenceChanged = true;
        }

        private void GetSync(object sender)
        {
            // Once the server sync calls back, the list is reloaded from offset 0, or the current
            // search is rerun.
            syncService.SyncFromServer(2, () =>
            {
                LoadMoreAbsence(null);
            });
        }

        /// <summary>
        /// Set while a page is in flight and reset on the main thread when it settles, whatever the
        /// outcome; only appending loads check it, and a fresh load with a null sender starts
        /// anyway.
        /// </summary>
        private bool isLoadingMore;

        /// <summary>
        /// A page of 20 from offset: administrators page through all absences, other users only
        /// their own requests.
        /// </summary>
        private Task<List<Absence>> GetRequests(int offset) => AppSettings.IsAdmin ? absenceService.GetAbsences(offset, 20) : absenceService.GetAbsencesRequest(offset, 20);

        private void LoadMoreAbsence(object sender)
        {
            // A null sender means a fresh load from the start (the search's, when one is shown);
            // otherwise the next page of 20 is appended using the current count as offset, e.g. 40
            // loaded fetches items 40 to 59.
            if (sender == null && !string.IsNullOrWhiteSpace(SearchText))
            {
                SearchAbsence(SearchText);
                return;
            }
            if(sender == null)
                ListAbsence.Clear();
            // The list's own load-more adds nothing to a search's results, nor while the page
            // before, which takes the same offset, is on its way.
            else if (!string.IsNullOrWhiteSpace(SearchText) || isLoadingMore)
                return;
            isLoadingMore = true;
            // For example, a page requested at offset 20 that returns after a refresh has emptied
            // the list finds Count 0, not 20, and is discarded.
            var offset = ListAbsence.Count;

            // Failed or cancelled loads add nothing, nor does a page read for rows since cleared
            // or replaced.
            Task.Run(() => GetRequests(offset)).ContinueWith(task =>
             {
                 Device.BeginInvokeOnMainThread(() =>
                 {
                     if (task.Status == TaskStatus.RanToCompletion && ListAbsence.Count == offset)
                     {
                         ListAbsence.AddRange(task.Result);
                     }
                     isLoadingMore = false;
                 });
             }
            );
        }

        private async void ScanQR(object sender, TaskCompletionSource<bool> tcs)
        {
            // Resolved before the permission check and scan, so the command ends at once rather
            // than when scanning ends; a non-empty scan result only fills SearchText, and an empty
            // or null one leaves it unchanged.
            tcs.TrySetResult(true);

            var isCameraPermissionAccess = await CameraHelper.CheckCameraPermission();

            if (isCameraPermissionAccess)
            {
                var barcodeRes = await BarcodeHelper.Instance.ScanGeneralBarcode(false);

                if (!string.IsNullOrEmpty(barcodeRes))
                {
                    SearchText = barcodeRes;
                }
            }
        }

        private void SearchAbsence(string newValue)
        {
            // Each call cancels the previous source, which makes that pending Task.Delay throw so
            // its task ends Canceled; calling with "ab" and then "abc" within 250 ms queries only
            // "abc".
            cts?.Cancel();
            cts = new CancellationTokenSource();
            var token = cts.Token;
            Task.Run(async () => {
                await Task.Delay(250, token);

                // An empty query returns the first 20 absences, limited to own requests for
                // non-administrators as in paging, while a search returns up to 100 matches.
                if (string.IsNullOrWhiteSpace(newValue))
                    return await GetRequests(0);
                else
                    return await absenceService.SearchAbsences(newValue, 100);
            }, token).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The token check also drops a search that finished its fetch but was
                    // superseded before this callback ran on the main thread.
                    if (task.Status == TaskStatus.RanToCompletion && !token.IsCancellationRequested)
                    {
                        // Replaces the collection instead of adding; a later scroll adds nothing
                        // while the search text stays.
                        ListAbsence = task.Result.ToObservableCollection();
                    }
                });
            });
        }

        private async void AddAbsence(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // New mode carries no selected absence, unlike ViewAbsence, which passes the
                // fetched detail.
                var param = new NavigationParameters
                {
                    { Constants.ContentKey.ABSENCE_MODE, Common.EditMode.New }
                };

                await CoreMethods.PushViewModel<NewAbsenceRequestViewModel>(param);
            }
            catch (Exception ex)
            {
                // An exception escaping an async void method cannot be awaited by the caller, so
                // errors are shown here and the stack trace is saved to the device log.
                await CoreMethods.DisplayAlert("error".TranslateExtension(), ex.Message, "ok".TranslateExtension());

                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }

        private async void ViewAbsence(Absence absence, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // The loading dialog is shown before the detail fetch and hidden in the
                // continuation whatever the outcome.
                UserDialogs.Instance.Loading("message_loading".TranslateExtension()).Show();

                // Awaiting ContinueWith only waits until the main-thread callback is queued, so
                // the finally below can resolve tcs before navigation happens; TrySetResult makes
                // whichever call comes second a no-op.
                await Task.Run(async () => await absenceService.GetAbsenceDetail(absence.Id)).ContinueWith(task =>
                {
                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        UserDialogs.Instance.Loading().Hide();

                        // A cancelled fetch neither navigates nor alerts; a faulted one shows the
                        // innermost exception's message.
                        if (task.Status == TaskStatus.RanToCompletion)
                        {
                            try
                            {
                                var param = new NavigationParameters
                                {
                                    { ContentKey.SELECTED_ABSENCE, task.Result },
                                    { ContentKey.ABSENCE_MODE, Common.EditMode.Modify }
                                };

                                await CoreMethods.PushViewModel<NewAbsenceRequestViewModel>(param);
                            }
                            catch (Exception ex)
                            {
                                await CoreMethods.DisplayAlert("error".TranslateExtension(), ex.Message, "ok".TranslateExtension());

                                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
                            }
                        }
                        else if (task.IsFaulted)
                        {
                            await CoreMethods.DisplayAlert("error".TranslateExtension(), task.Exception.GetBaseException().Message, "ok".TranslateExtension());
                        }

                        tcs.TrySetResult(true);

                    });
                });
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("error".TranslateExtension(), ex.Message, "ok".TranslateExtension());

                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }
    }
}
