using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Quotes
{
    /// <summary>
    /// The quotes list (menu id 5): the user's quotes from the local database, latest first, a
    /// hundred at a time as the list scrolls, filtered by the search text. Each row's status is
    /// picked in place; a tapped row opens the quote, the round button makes a new one, the sync
    /// button sends and fetches them. InvoicesViewModel is the same list for invoices.
    /// </summary>
    public class QuotesViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows read at a time, as the other lists of the app.
        /// </summary>
        private const int PageSize = 100;

        private readonly IInvoiceService invoiceService;
        private readonly bool isQuote;

        /// <summary>
        /// The last page read was full, so another may follow.
        /// </summary>
        private bool hasMore;
        private bool isLoadingMore;

        /// <summary>
        /// Counts the reloads; a page read before the latest one is dropped.
        /// </summary>
        private int generation;

        private string searchText = "";
        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value);
        }

        private ObservableCollection<Invoice> listInvoice = new ObservableCollection<Invoice>();
        public ObservableCollection<Invoice> ListInvoice
        {
            get => listInvoice;
            set => SetProperty(ref listInvoice, value);
        }

        /// <summary>
        /// The rows' status pickers are off for a user of no known rank, as on the expenses list.
        /// </summary>
        public bool IsDisableEdit => !AppSettings.IsAdmin && !AppSettings.IsModerator && !AppSettings.IsCustomRole && !AppSettings.IsUser;

        public ICommand GetSyncCommand { get; }
        public ICommand ViewInvoiceCommand { get; }
        public ICommand RefreshQuotesCommand { get; }
        public ICommand LoadMoreQuoteCommand { get; }
        public ICommand SearchQuoteCommand { get; }
        public ICommand AddQuoteCommand { get; }

        public QuotesViewModel(IInvoiceService invoiceService) : this(invoiceService, true)
        {
        }

        protected QuotesViewModel(IInvoiceService invoiceService, bool isQuote)
        {
            this.invoiceService = invoiceService;
            this.isQuote = isQuote;
            GetSyncCommand = new Command(GetSync);
            ViewInvoiceCommand = new AwaitCommand<Invoice>(ViewInvoice);
            RefreshQuotesCommand = new Command(Refresh);
            LoadMoreQuoteCommand = new Command(LoadMore);
            SearchQuoteCommand = new Command<string>(Search);
            AddQuoteCommand = new AwaitCommand(Add);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            RegisterMessagingCenter<NewQuoteViewModel>(this, MessageKey.INVOICE_CHANGED, sender => GetInvoices());
            GetInvoices();
        }

        private void GetSync(object sender)
        {
            syncService.SyncFromServer(syncType: isQuote ? Common.SyncType.Quote : Common.SyncType.Invoice,
                onSyncComplete: GetInvoices,
                onErrorHandler: null);
        }

        private void Refresh(object sender)
        {
            GetInvoices();
            IsBusy = false;
        }

        private void Search(string text)
        {
            SearchText = text ?? "";
            GetInvoices();
        }

        private async void ViewInvoice(Invoice invoice, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<QuoteDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_INVOICE, invoice } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// The form with a new quote (or invoice).
        /// </summary>
        private async void Add(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewQuoteViewModel>(new NavigationParameters { { ContentKey.SELECTED_INVOICE, new Invoice { IsQuote = isQuote ? 1 : 0 } } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// The first page again (search, sync, a saved or generated one).
        /// </summary>
        private void GetInvoices()
        {
            ReadPage(0, ++generation, page => ListInvoice = page.ToObservableCollection());
        }

        /// <summary>
        /// The next page, after the rows shown, while the last page read was full.
        /// </summary>
        private void LoadMore(object sender)
        {
            if (!hasMore || isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            ReadPage(ListInvoice.Count, generation, page =>
            {
                foreach (var invoice in page)
                {
                    ListInvoice.Add(invoice);
                }
            });
        }

        /// <summary>
        /// Reads a page in the background and shows it on the main thread, unless a reload came
        /// since; a failed read keeps the rows shown and stops the paging.
        /// </summary>
        private void ReadPage(int offset, int current, Action<List<Invoice>> show)
        {
            var key = SearchText;
            Task.Run(() => invoiceService.GetInvoices(isQuote, key, offset, PageSize)).ContinueWith(task =>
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
                });
            });
        }
    }
}
