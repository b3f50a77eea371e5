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

namespace Evrelor.ViewModels.Customers
{
    /// <summary>
    /// The customers list (menu id 8): the user's customers from the local database by name, a
    /// hundred at a time as the list scrolls, filtered by the search text; the sort button turns
    /// the order round. A tapped row opens the customer; the round button makes a new one.
    /// </summary>
    public class CustomersViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows read at a time, as the other lists of the app.
        /// </summary>
        private const int PageSize = 100;

        private readonly IClientService clientService;

        /// <summary>
        /// The last page read was full, so another may follow.
        /// </summary>
        private bool hasMore;
        private bool isLoadingMore;

        /// <summary>
        /// Counts the reloads; a page read before the latest one is dropped.
        /// </summary>
        private int generation;

        /// <summary>
        /// Z to A instead of A to Z.
        /// </summary>
        private bool descending;

        private string titleClient = Settings.Terminology.GetClientName;
        public string TitleClient
        {
            get => titleClient;
            set => SetProperty(ref titleClient, value);
        }

        private string searchText = "";
        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value);
        }

        private string titleSearchHintInputCustomer = Settings.Terminology.GetTitleSearchClient;
        public string TitleSearchHintInputCustomer
        {
            get => titleSearchHintInputCustomer;
            set => SetProperty(ref titleSearchHintInputCustomer, value);
        }

        private ObservableCollection<Client> listClient = new ObservableCollection<Client>();
        public ObservableCollection<Client> ListClient
        {
            get => listClient;
            set => SetProperty(ref listClient, value);
        }

        public bool AllowCreateClient => Settings.HasPermission(MODULE_ROLE.Client, USER_PERMISSION.Create);

        public ICommand SortCommand { get; set; }
        public ICommand GetSyncCommand { get; set; }
        public ICommand SearchCustomerCommand { get; set; }
        public ICommand EditClientCommand { get; set; }
        public ICommand LoadMoreClientCommand { get; set; }
        public ICommand AddClientCommand { get; set; }

        public CustomersViewModel(IClientService clientService)
        {
            this.clientService = clientService;
            SortCommand = new Command(Sort);
            GetSyncCommand = new Command(GetSync);
            SearchCustomerCommand = new Command<string>(SearchCustomer);
            EditClientCommand = new AwaitCommand<Client>(EditClient);
            LoadMoreClientCommand = new Command(LoadMoreClient);
            AddClientCommand = new AwaitCommand(AddClient);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            RegisterMessagingCenter<Services.SyncDataService>(this, SETTINGS_CHANGED, sender =>
            {
                TitleClient = Settings.Terminology.GetClientName;
                TitleSearchHintInputCustomer = Settings.Terminology.GetTitleSearchClient;
            });
            RegisterMessagingCenter<NewCustomerViewModel>(this, CLIENT_CHANGED, sender => GetClients());
            GetClients();
        }

        private void Sort(object sender)
        {
            descending = !descending;
            GetClients();
        }

        private void GetSync(object sender)
        {
            syncService.SyncFromServer(syncType: Common.SyncType.Client,
                onSyncComplete: GetClients,
                onErrorHandler: null);
        }

        private void SearchCustomer(string text)
        {
            SearchText = text ?? "";
            GetClients();
        }

        /// <summary>
        /// A tapped row opens its customer.
        /// </summary>
        private async void EditClient(Client client, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<CustomerDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_CUSTOMER, client } });
            tcs.SetResult(true);
        }

        private async void AddClient(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewCustomerViewModel>();
            tcs.SetResult(true);
        }

        /// <summary>
        /// The first page again (search, sort, sync, a saved customer).
        /// </summary>
        private void GetClients()
        {
            ReadPage(0, ++generation, page => ListClient = page.ToObservableCollection());
        }

        /// <summary>
        /// The next page, after the rows shown, while the last page read was full.
        /// </summary>
        private void LoadMoreClient(object sender)
        {
            if (!hasMore || isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            ReadPage(ListClient.Count, generation, page =>
            {
                foreach (var client in page)
                {
                    ListClient.Add(client);
                }
            });
        }

        /// <summary>
        /// Reads a page in the background and shows it on the main thread, unless a reload came
        /// since; a failed read keeps the rows shown and stops the paging.
        /// </summary>
        private void ReadPage(int offset, int current, Action<List<Client>> show)
        {
            var key = SearchText;
            var order = descending;
            Task.Run(() => clientService.GetClients(key, order, offset, PageSize)).ContinueWith(task =>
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
