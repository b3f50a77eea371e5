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

namespace Evrelor.ViewModels.Addresses
{
    /// <summary>
    /// The signed-in user's addresses (sites) from the local database, page by page as the list
    /// scrolls, narrowed by the search text; a sync fetches the server's changes. A row opens its
    /// detail, the floating button a new address.
    /// </summary>
    public class AddressesViewModel : BaseViewModel
    {
        /// <summary>
        /// Rows read at a time.
        /// </summary>
        private const int PageSize = 10;

        private readonly IAddressService addressService;

        /// <summary>
        /// The last page read was full, so another may follow.
        /// </summary>
        private bool hasMore;
        private bool isLoadingMore;

        /// <summary>
        /// Counts the reloads; a page read before the latest one is dropped.
        /// </summary>
        private int generation;

        private string titleAddresses;
        public string TitleAddresses
        {
            get => titleAddresses;
            set => SetProperty(ref titleAddresses, value);
        }

        private string searchText;
        public string SearchText
        {
            get => searchText;
            set => SetProperty(ref searchText, value);
        }

        private string searchHintInputAddress;
        public string SearchHintInputAddress
        {
            get => searchHintInputAddress;
            set => SetProperty(ref searchHintInputAddress, value);
        }

        private ObservableCollection<Address> listAddress = new ObservableCollection<Address>();
        public ObservableCollection<Address> ListAddress
        {
            get => listAddress;
            set => SetProperty(ref listAddress, value);
        }

        public bool AllowCreateAddress => Settings.HasPermission(MODULE_ROLE.Address, USER_PERMISSION.Create);

        public ICommand GetSyncCommand { get; set; }
        public ICommand SearchAddressCommand { get; set; }
        public ICommand EditAddressCommand { get; set; }
        public ICommand LoadMoreAddressCommand { get; set; }
        public ICommand AddAddressCommand { get; set; }

        public AddressesViewModel(IAddressService addressService)
        {
            this.addressService = addressService;
            GetSyncCommand = new Command(GetSync);
            SearchAddressCommand = new Command<string>(SearchAddress);
            EditAddressCommand = new AwaitCommand<Address>(EditAddress);
            LoadMoreAddressCommand = new Command(LoadMoreAddresses);
            AddAddressCommand = new AwaitCommand(AddAddress);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            SetTitles();
            RegisterMessagingCenter<Services.SyncDataService>(this, SETTINGS_CHANGED, sender => SetTitles());
            RegisterMessagingCenter<NewAddressViewModel>(this, ADDRESS_CHANGED, sender => GetAddresses(null));
            GetAddresses(null);
        }

        /// <summary>
        /// The workspace's names for addresses.
        /// </summary>
        private void SetTitles()
        {
            TitleAddresses = Settings.Terminology.GetAddressName;
            SearchHintInputAddress = Settings.Terminology.GetTitleSearchAddress;
        }

        private void GetSync(object sender)
        {
            syncService.SyncFromServer(syncType: Common.SyncType.Address,
                onSyncComplete: () => GetAddresses(null),
                onErrorHandler: null);
        }

        private async void EditAddress(Address sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<AddressDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_ADDRESS, sender } });
            tcs.SetResult(true);
        }

        private async void AddAddress(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewAddressViewModel>(new NavigationParameters { { Constants.ContentKey.NEW_CUSTOMER_MODE, (int)Common.EditMode.New } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// The search bar's new text; the list starts again with it.
        /// </summary>
        private void SearchAddress(string text)
        {
            SearchText = text;
            GetAddresses(null);
        }

        /// <summary>
        /// The first page again (a new search text, a sync, a saved address).
        /// </summary>
        private void GetAddresses(object sender)
        {
            IsBusy = true;
            ReadPage(0, ++generation, page => ListAddress = page.ToObservableCollection());
        }

        /// <summary>
        /// The next page, after the rows shown, while the last page read was full.
        /// </summary>
        private void LoadMoreAddresses(object sender)
        {
            if (!hasMore || isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            ReadPage(ListAddress.Count, generation, page =>
            {
                foreach (var address in page)
                {
                    ListAddress.Add(address);
                }
            });
        }

        /// <summary>
        /// Reads a page in the background and shows it on the main thread, unless a reload came
        /// since; a failed read keeps the rows shown and stops the paging.
        /// </summary>
        private void ReadPage(int offset, int current, Action<List<Address>> show)
        {
            var key = SearchText;
            Task.Run(() => addressService.SearchAddresses(key, null, offset, PageSize)).ContinueWith(task =>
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
