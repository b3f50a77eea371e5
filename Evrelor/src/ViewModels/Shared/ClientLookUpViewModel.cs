using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Customers;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Shared
{
    /// <summary>
    /// Picks a customer for another screen: the user's customers narrowed by the search key; a
    /// tapped one is sent as CLIENT_SELECTED (sender ClientLookUpViewModel) and the page closes.
    /// The list is read again each time the page shows, so a customer just added is there.
    /// </summary>
    public class ClientLookUpViewModel : BaseViewModel
    {
        private readonly IAddressService addressService;

        /// <summary>
        /// Counts the searches; an answer to an earlier one is dropped.
        /// </summary>
        private int generation;

        private string titleSearchClient = Settings.Terminology.GetTitleSearchClient;
        public string TitleSearchClient
        {
            get => titleSearchClient;
            set => SetProperty(ref titleSearchClient, value);
        }

        private string searchKey;
        public string SearchKey
        {
            get => searchKey;
            set => SetProperty(ref searchKey, value, onChanged: Search);
        }

        private ObservableCollection<Client> listClient = new ObservableCollection<Client>();
        public ObservableCollection<Client> ListClient
        {
            get => listClient;
            set => SetProperty(ref listClient, value);
        }

        public bool AllowCreateClient => Settings.HasPermission(MODULE_ROLE.Client, USER_PERMISSION.Create);

        public ICommand ClientSelectedCommand { get; set; }
        public ICommand CancelSearchCommand { get; set; }
        public ICommand AddClientCommand { get; set; }

        public ClientLookUpViewModel(IAddressService addressService)
        {
            this.addressService = addressService;
            ClientSelectedCommand = new AwaitCommand<Client>(ClientSelected);
            CancelSearchCommand = new AwaitCommand(CancelSearch);
            AddClientCommand = new AwaitCommand(AddClient);
        }

        protected override void ViewIsAppearing(object sender, System.EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            Search();
        }

        /// <summary>
        /// Reads the customers matching the key in the background (all for a blank key).
        /// </summary>
        private void Search()
        {
            var current = ++generation;
            var key = SearchKey;
            Task.Run(() => addressService.SearchClients(key, 0, 0)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (current == generation && task.Status == TaskStatus.RanToCompletion)
                    {
                        ListClient = (task.Result ?? new List<Client>()).ToObservableCollection();
                    }
                });
            });
        }

        private async void ClientSelected(Client client, TaskCompletionSource<bool> tcs)
        {
            if (client != null)
            {
                MessagingCenter.Send<ClientLookUpViewModel, Client>(this, CLIENT_SELECTED, client);
                await CoreMethods.PopViewModel();
            }
            tcs.TrySetResult(true);
        }

        private async void CancelSearch(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PopViewModel();
            tcs.TrySetResult(true);
        }

        private async void AddClient(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewCustomerViewModel>(new NavigationParameters { { Constants.ContentKey.NEW_CUSTOMER_MODE, (int)Common.EditMode.New } });
            tcs.TrySetResult(true);
        }
    }
}
