/*
 * Backs the absence list page. It pages absences from the absence service into ListAbsence,
 * replaces the list with debounced search results, and opens the request page to add or view one.
 * Change messages only set a flag, and the list is cleared and reloaded on the next appearance.
 * LoadMoreAbsence and SearchAbsence both call the service off the main thread and touch the bound
 * collection only in a main-thread continuation, each dropping results that no longer fit the
 * list.
 */
using Evrelor.Common;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Absences
{
    public class AbsencesViewModel : BaseViewModel
    {
        #region LocalVariable
        private readonly IAbsenceService absenceService;
        /// <summary>
        /// Cancels the pending search when a newer one starts; it is replaced on every
        /// SearchAbsence call.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Starts true so the first appearance loads the list; any ABSENCE_CHANGED message sets it
        /// again.
        /// </summary>
        private bool isAbsenceChanged = true;
        private System.Collections.ObjectModel.ObservableCollection<Absence> listAbsence = new System.Collections.ObjectModel.ObservableCollection<Absence>();

        #endregion

        #region Properties
        public System.Collections.ObjectModel.ObservableCollection<Absence> ListAbsence
        {
            get => listAbsence;
            set => SetProperty(ref listAbsence, value);
        }

        public string searchText = "";

        public string SearchText
        {
            get { return searchText; }
            set => SetProperty(ref searchText, value);
        }
        #endregion

        #region Command

        public System.Windows.Input.ICommand ScanQRCommand { get; set; }

        public System.Windows.Input.ICommand GetSyncCommand { get; set; }

        public System.Windows.Input.ICommand LoadMoreAbsenceCommand { get; set; }
        public System.Windows.Input.ICommand SearchAbsenceCommand { get; set; }
        public System.Windows.Input.ICommand AddAbsenceCommand { get; set; }
        public System.Windows.Input.ICommand ViewAbsenceCommand { get; set; }

        #endregion

        public AbsencesViewModel(IAbsenceService absenceService)
        {
            this.absenceService = absenceService;
            GetSyncCommand = new Command(GetSync);
            LoadMoreAbsenceCommand = new Command(LoadMoreAbsence);
            SearchAbsenceCommand = new Command<string>(SearchAbsence);
            // AwaitCommand handlers receive a TaskCompletionSource, and each handler below
            // completes it on every path.
            AddAbsenceCommand = new AwaitCommand(AddAbsence);
            ViewAbsenceCommand = new AwaitCommand<Absence>(ViewAbsence);

            ScanQRCommand = new AwaitCommand(ScanQR);
        }

        #region Method
        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // Both registrations use the same key and handler: the request page sends the message
            // with itself as sender, and an Absence sender marks the list stale the same way.
            RegisterMessagingCenter<NewAbsenceRequestViewModel>(this, MessageKey.ABSENCE_CHANGED, OnAbsenceChanged);
            RegisterMessagingCenter<Absence>(this, MessageKey.ABSENCE_CHANGED, OnAbsenceChanged);
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Clearing first makes LoadMoreAbsence read from offset zero; with a search shown, the
            // null sender reruns the search instead.
            if (isAbsenceChanged)
            {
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
            // Once the sync finishes, a load without sender runs: it reruns a shown search, or
            // else fetches from the current row count on without clearing the rows already shown.
            syncService.SyncFromServer(2, () =>
            {
                LoadMoreAbsence(null);
            });
        }

        /// <summary>
        /// True while a page fetch is in flight; the main-thread continuation clears it whatever
        /// the fetch's outcome.
        /// </summary>
        private bool isLoadingMore;

        private void LoadMoreAbsence(object sender)
        {
            // The list's own load-more (a row as sender) adds nothing to a search's results, nor
            // while the page before, which takes the same offset, is on its way.
            if (sender != null && (!string.IsNullOrWhiteSpace(SearchText) || isLoadingMore))
                return;
            // A load without a sender (after a change or a sync) with a search shown reads the
            // search again.
            if (sender == null && !string.IsNullOrWhiteSpace(SearchText))
            {
                SearchAbsence(SearchText);
                return;
            }
            isLoadingMore = true;
            // The next page starts after the rows already shown: with 100 rows listed, rows 100 to
            // 199 are asked for.
            var offset = ListAbsence.Count;

            Task.Run(async () =>
            {
                var result = await absenceService.GetAbsences(offset, 100);
                return result;
            }).ContinueWith((task) =>
            {
                // The collection is bound to the UI, so it is changed only on the main thread; a
                // faulted or cancelled fetch adds nothing, nor does a page read for rows since
                // cleared or replaced.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (task.Status == TaskStatus.RanToCompletion && ListAbsence.Count == offset)
                    {
                        ListAbsence.AddRange(task.Result);
                    }
                    isLoadingMore = false;
                });
            });

        }

        /// <summary>
        /// The command's source is completed before the permission check and scan, so the command
        /// is not held open while the camera runs. A non-empty code only fills SearchText.
        /// </summary>
        private async void ScanQR(object sender, TaskCompletionSource<bool> tcs)
        {
            tcs.TrySetResult(true);

            if (await CameraHelper.CheckCameraPermission())
            {
                var code = await BarcodeHelper.Instance.ScanGeneralBarcode(false);
                if (!string.IsNullOrEmpty(code))
                {
                    SearchText = code;
                }
            }
        }

        /// <summary>
        /// Each call cancels the previous one and waits 250 ms before calling the service, so fast
        /// typing ends in one request for the last text. Blank text shows the first 20 absences,
        /// otherwise up to 100 matches, and the result replaces ListAbsence rather than adding to
        /// it.
        /// </summary>
        private void SearchAbsence(string newValue)
        {
            if (this.cts != null)
            {
                this.cts.Cancel();
            }
            this.cts = new CancellationTokenSource();
            var token = this.cts.Token;
            Task.Run(async () =>
            {
                // A cancel during this wait makes the delay throw, leaving the task Canceled, so
                // the continuation skips it.
                await Task.Delay(250, token);
                if (string.IsNullOrWhiteSpace(newValue))
                {
                    var result = await absenceService.GetAbsences(0, 20);
                    return result;
                }
                else
                {
                    var result = await absenceService.SearchAbsences(newValue, 100);
                    return result;
                }
            }, token).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The token check also drops a search that finished after a newer call
                    // cancelled it, such as results for "ab" arriving after "abc" was typed.
                    if (task.Status == TaskStatus.RanToCompletion && !token.IsCancellationRequested)
                    {
                        this.ListAbsence = task.Result.ToObservableCollection();
                    }
                });
            });
        }

        /// <summary>
        /// Opens the request page in New mode. An error during navigation is shown and logged, and
        /// the command completes in finally either way.
        /// </summary>
        private async void AddAbsence(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var parameters = new NavigationParameters();
                parameters.Add(ContentKey.ABSENCE_MODE, EditMode.New);
                await CoreMethods.PushViewModel<NewAbsenceRequestViewModel>(parameters);
            }
            catch (System.Exception e)
            {
                await CoreMethods.DisplayAlert("error".GetValue(), e.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }

        /// <summary>
        /// Opens the request page in Modify mode with the tapped absence; the request page reads
        /// both keys in its InitAsync.
        /// </summary>
        private async void ViewAbsence(Absence absence, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var parameters = new NavigationParameters();
                parameters.Add(ContentKey.SELECTED_ABSENCE, absence);
                parameters.Add(ContentKey.ABSENCE_MODE, EditMode.Modify);
                await CoreMethods.PushViewModel<NewAbsenceRequestViewModel>(parameters);

            }
            catch (System.Exception e)
            {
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
