/*
 * Backs an expense list screen. It keeps the shown expenses, loads them from the expense service
 * in pages of 100, and replaces them with search results when a search runs. Change messages set a
 * flag, and the next time the view appears it clears the list and either loads the first page
 * again or reruns the search. Fetches run on background tasks, and their results are applied on
 * the main thread, where stale pages and cancelled searches are dropped. Commands also open the
 * new-expense and detail pages, start a server sync and scan a barcode into the search text.
 */
using Evrelor.Common;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Expenses
{
    public class ExpensesViewModel : BaseViewModel
    {
        readonly IExpenseService expenseService;
        /// <summary>
        /// Starts true, so the first appearance loads the list without needing any change message.
        /// </summary>
        bool isExpenseChanged = true;
        ObservableCollection<Expense> listExpense = new ObservableCollection<Expense>();
        /// <summary>
        /// Belongs to the newest search; a new search cancels it so that only the latest typed
        /// value can fill the list.
        /// </summary>
        CancellationTokenSource cts;

        public ObservableCollection<Expense> ListExpense
        {
            get
            {
                return listExpense;
            }
            set
            {
                SetProperty(ref listExpense, value);
            }
        }

        public string searchText = "";

        public string SearchText
        {
            get
            {
                return searchText;
            }
            set
            {
                SetProperty(ref searchText, value);
            }
        }

        /// <summary>
        /// Worked out once, when the view model is built: it is true only when none of the four
        /// role flags is set.
        /// </summary>
        bool isDisableEdit = !AppSettings.IsAdmin && !AppSettings.IsModerator && !AppSettings.IsCustomRole && !AppSettings.IsUser;
        public bool IsDisableEdit
        {
            get
            {
                return isDisableEdit;
            }
            set
            {
                SetProperty(ref isDisableEdit, value);
            }
        }

        #region Commands
        public ICommand ScanQRCommand { get; set; }
        public ICommand GetSyncCommand { get; set; }
        public ICommand RefreshExpensesCommand { get; set; }
        public ICommand AddExpenseCommand { get; set; }
        public ICommand ViewExpenseCommand { get; set; }
        public ICommand SearchExpenseCommand { get; set; }
        public ICommand LoadMoreExpenseCommand { get; set; }
        #endregion

        #region Constructor
        public ExpensesViewModel(IExpenseService expenseService)
        {
            this.expenseService = expenseService;
            GetSyncCommand = new Command(GetSync);
            RefreshExpensesCommand = new Command(RefreshExpense);
            AddExpenseCommand = new AwaitCommand(AddExpense);
            ViewExpenseCommand = new AwaitCommand<Expense>(ViewExpense);
            SearchExpenseCommand = new Command<string>(SearchExpense);
            // The list's load-more waits for the page before it, which would take the same offset.
            LoadMoreExpenseCommand = new Command(() => { if (!isLoadingMore) LoadMoreExpense(); });
            ScanQRCommand = new AwaitCommand(ScanQR);
        }
        #endregion

        #region Methods
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            if (isExpenseChanged)
            {
                // The list (or the search) is read again from the start.
                RefreshExpense();
                isExpenseChanged = false;
            }
        }

        public override void OnPageCreated()
        {
            base.OnPageCreated();
            // The senders post the same key, so changes from the form, from the detail (a deletion,
            // a file) and from an Expense object all flag a reload.
            RegisterMessagingCenter<NewExpenseViewModel>(this, MessageKey.EXPENSE_CHANGED, OnExpenseChanged);
            RegisterMessagingCenter<ExpenseDetailViewModel>(this, MessageKey.EXPENSE_CHANGED, OnExpenseChanged);
            RegisterMessagingCenter<Expense>(this, MessageKey.EXPENSE_CHANGED, OnExpenseChanged);
        }

        void OnExpenseChanged(object sender)
        {
            isExpenseChanged = true;
        }

        /// <summary>
        /// The list is emptied before the sync, and RefreshExpense is passed as the callback so the
        /// list is read again after the sync.
        /// </summary>
        void GetSync(object sender)
        {
            ListExpense.Clear();
            syncService.SyncFromServer(SyncType.Expense,
                                        RefreshExpense,
                                        null,
                                        true);
        }

        void RefreshExpense()
        {
            // The list (or the search) is read again from the start; the pull's spinner stops.
            ListExpense.Clear();
            if (string.IsNullOrWhiteSpace(SearchText))
            {
                LoadMoreExpense();
            }
            else
            {
                SearchExpense(SearchText);
            }
            // This runs as soon as the fetch has started, not when its rows arrive, because both
            // loaders return before their background work ends.
            IsBusy = false;
        }

        bool isLoadingMore;

        /// <summary>
        /// RefreshExpense calls this directly, so it can start while another page is still loading.
        /// The offset check drops the page that no longer fits. Example: a load at offset 100 is in
        /// flight when a refresh clears the list and starts one at 0. The first load to finish sees
        /// a count of 0, not 100, and adds nothing. The other sees 0 and adds the first page.
        /// </summary>
        void LoadMoreExpense()
        {
            // A search result is not a page of the list: the next page would add rows that do not
            // match.
            if (!string.IsNullOrWhiteSpace(SearchText))
            {
                return;
            }
            isLoadingMore = true;
            // The offset is the count shown, so each call fetches the next 100 after the items
            // already shown. Clearing the list first makes the load start again from zero.
            var offset = ListExpense.Count;
            Task.Run(async () =>
            {
                var result = await expenseService.GetExpenses(offset,
                                                              100);
                return result;
            }).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Faulted or cancelled fetches add nothing, and no error is shown; nor does a
                    // page read for rows since cleared or replaced.
                    if (task.Status == TaskStatus.RanToCompletion && ListExpense.Count == offset)
                    {
                        ListExpense.AddRange(task.Result);
                    }
                    // This is cleared even when the page is dropped, so a failed or stale load
                    // never blocks the next one.
                    isLoadingMore = false;
                });
            });
        }

        async void ScanQR(object sender, TaskCompletionSource<bool> tcs)
        {
            // The completion source is set before the permission check and the camera scan, so
            // nothing waiting on it is held up until the scan ends.
            tcs.TrySetResult(true);
            var permission = await CameraHelper.CheckCameraPermission();
            if (permission)
            {
                var result = await BarcodeHelper.Instance.ScanGeneralBarcode(false);
                if (!string.IsNullOrEmpty(result))
                {
                    // Only the text is set here, and an empty or cancelled scan leaves it as it
                    // was.
                    SearchText = result;
                }
            }
        }

        void SearchExpense(string newValue)
        {
            if (cts != null)
                cts.Cancel();

            cts = new CancellationTokenSource();
            var token = cts.Token;
            Task.Run(async () =>
            {
                // This delay debounces typing. If a newer call cancels the token during the wait,
                // the task ends cancelled and its continuation applies nothing. For example,
                // typing "ab" quickly means only the search for "ab" runs.
                await Task.Delay(250, token);

                if (string.IsNullOrWhiteSpace(newValue))
                {
                    // Blank text gives the first 20 list rows rather than a search.
                    var listUpdate = await expenseService.GetExpenses(0, 20);
                    return listUpdate;
                }

                var resultList = await expenseService.SearchExpenses(newValue, 100);
                return resultList;
            }, token).ContinueWith((task) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The token is checked again on the main thread, so a search cancelled after
                    // its fetch finished cannot overwrite a newer result.
                    if (task.Status == TaskStatus.RanToCompletion && !token.IsCancellationRequested)
                    {
                        // Unlike paging, this assigns a new collection instead of adding to the
                        // old one, and the property setter reports the change.
                        ListExpense = task.Result.ToObservableCollection();
                    }
                });
            });
        }

        async void AddExpense(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var navigationParams = new NavigationParameters
                {
                    {ContentKey.EXPENSE_MODE, EditMode.New }
                };
                // The page opens in new mode. Saving there sends the change message that causes a
                // reload on return.
                await CoreMethods.PushViewModel<NewExpenseViewModel>(navigationParams, false, true);
            }
            catch (Exception ex)
            {
                // Only the stack trace is written to the device log, and the user sees no alert
                // here, unlike in ViewExpense.
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            finally
            {
                // This runs on both success and failure, so the command is always released.
                tcs.TrySetResult(true);
            }
        }

        async void ViewExpense(Expense expense, TaskCompletionSource<bool> tcs)
        {
            try
            {
                var navigationParams = new NavigationParameters
                {
                    {ContentKey.SELECTED_EXPENSE, expense }
                };
                // The tapped expense is passed to the detail page under the selected-expense key.
                await CoreMethods.PushViewModel<ExpenseDetailViewModel>(navigationParams,
                        false,
                        true);
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user before the stack trace is logged.
                await CoreMethods.DisplayAlert("error".GetValue(), ex.Message, "ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            finally
            {
                tcs.TrySetResult(true);
            }
        }
        #endregion
    }
}
