using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Addresses;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Shared
{
    /// <summary>
    /// Picks an address for another screen: the user's addresses, only the SELECTED_CUSTOMER's
    /// when one is given, narrowed by the search key; a tapped one is sent as ADDRESS_SELECTED
    /// (sender AddressLookUpViewModel) and the page closes. The list is read again each time the
    /// page shows, so an address just added is there.
    /// </summary>
    public class AddressLookUpViewModel : BaseViewModel
    {
        private readonly IAddressService addressService;

        private Client client;

        /// <summary>
        /// Counts the searches; an answer to an earlier one is dropped.
        /// </summary>
        private int generation;

        private string titleSearchAddress = Settings.Terminology.GetTitleSearchAddress;
        public string TitleSearchAddress
        {
            get => titleSearchAddress;
            set => SetProperty(ref titleSearchAddress, value);
        }

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            set => SetProperty(ref searchKey, value, onChanged: Search);
        }

        private ObservableCollection<Address> listAddress = new ObservableCollection<Address>();
        public ObservableCollection<Address> ListAddress
        {
            get => listAddress;
            set => SetProperty(ref listAddress, value);
        }

        public ICommand AddressSelectedCommand { get; set; }
        public ICommand CancelSearchCommand { get; set; }
        public ICommand AddAddressCommand { get; set; }

        public AddressLookUpViewModel(IAddressService addressService)
        {
            this.addressService = addressService;
            AddressSelectedCommand = new AwaitCommand<Address>(AddressSelected);
            CancelSearchCommand = new AwaitCommand(CancelSearch);
            AddAddressCommand = new AwaitCommand(AddAddress);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            client = parameters?.GetValue<Client>(Constants.ContentKey.SELECTED_CUSTOMER);
        }

        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            Search();
        }

        /// <summary>
        /// Reads the addresses matching the key in the background (all for a blank key).
        /// </summary>
        private void Search()
        {
            var current = ++generation;
            var key = SearchKey;
            Task.Run(() => addressService.SearchAddresses(key, client, 0, 0)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (current == generation && task.Status == TaskStatus.RanToCompletion)
                    {
                        ListAddress = (task.Result ?? new List<Address>()).ToObservableCollection();
                    }
                });
            });
        }

        private async void AddressSelected(Address address, TaskCompletionSource<bool> tcs)
        {
            if (address != null)
            {
                MessagingCenter.Send<AddressLookUpViewModel, Address>(this, ADDRESS_SELECTED, address);
                await CoreMethods.PopViewModel();
            }
            tcs.TrySetResult(true);
        }

        private async void CancelSearch(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.TrySetResult(true);
        }

        /// <summary>
        /// A new address, for the look-up's customer when it has one.
        /// </summary>
        private async void AddAddress(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewAddressViewModel>(new NavigationParameters
            {
                { Constants.ContentKey.NEW_CUSTOMER_MODE, (int)Common.EditMode.New },
                { Constants.ContentKey.SELECTED_CUSTOMER, client }
            });
            tcs.TrySetResult(true);
        }
    }
}
