using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.IServices;
using Evrelor.Models;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Customers
{
    /// <summary>
    /// The customer form: a new customer, or a copy of the one given (SELECTED_CUSTOMER) to edit.
    /// Addresses are added (street, postal code and city asked in turn) and removed in
    /// Client.Addressesclone; Save stores the customer and its addresses, flagged for the next
    /// sync, tells the list (CLIENT_CHANGED) and goes back. Save is enabled only while the
    /// customer has a name (Client.EnableSaveButton).
    /// </summary>
    public class NewCustomerViewModel : BaseViewModel
    {
        private readonly IClientService clientService;

        private Client client;
        public Client Client
        {
            get => client;
            set => SetProperty(ref client, value);
        }

        public string LabelClient => Settings.Terminology.GetClientSingularName;

        public string TextAddAddress => Settings.Terminology.GetTitleAddNewAddress;

        public ICommand AddAddressCommand { get; private set; }
        public ICommand DeleteAddressCommand { get; private set; }
        public ICommand SaveCustomerCommand { get; private set; }

        public NewCustomerViewModel(IClientService clientService)
        {
            this.clientService = clientService;
            AddAddressCommand = new AwaitCommand(AddAddress);
            DeleteAddressCommand = new Command<Address>(address => Client.Addressesclone.Remove(address));
            SaveCustomerCommand = new AwaitCommand(SaveCustomer);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            var selected = parameters?.GetValue<Client>(ContentKey.SELECTED_CUSTOMER);
            if (selected != null)
            {
                // A copy is edited, so leaving without saving keeps the customer shown as it was.
                Title = Settings.Terminology.GetTitleEditClient;
                var copy = selected.DeepCopy();
                copy.Addressesclone = (selected.Addresses ?? Enumerable.Empty<Address>()).Select(a => a.DeepCopy()).ToObservableCollection();
                Client = copy;
            }
            else
            {
                Title = "page_title_new_customer".GetValue();
                Client = new Client
                {
                    Id = Guid.NewGuid(),
                    UserId = CurrentUser.Id,
                    Addressesclone = new System.Collections.ObjectModel.ObservableCollection<Address>()
                };
            }
        }

        /// <summary>
        /// Asks the street, then the postal code and the city; a cancel at any step adds nothing.
        /// </summary>
        private async void AddAddress(object sender, TaskCompletionSource<bool> tcs)
        {
            var street = await Ask("label_text_street");
            var postalCode = street == null ? null : await Ask("label_text_postal_code");
            var city = postalCode == null ? null : await Ask("label_text_city");
            if (city != null && !string.IsNullOrWhiteSpace(street))
            {
                Client.Addressesclone.Add(new Address
                {
                    Id = Guid.NewGuid(),
                    Societe = Client.Societe,
                    Adresse = street.Trim(),
                    CodePostal = postalCode.Trim(),
                    Ville = city.Trim()
                });
            }
            tcs.SetResult(true);
        }

        private Task<string> Ask(string key)
        {
            return CurrentPage.DisplayPromptAsync(TextAddAddress, key.GetValue(), "ok".GetValue(), "text_cancel".GetValue());
        }

        private async void SaveCustomer(object sender, TaskCompletionSource<bool> tcs)
        {
            var saved = await clientService.SaveClient(Client, Client.Addressesclone);
            if (saved)
            {
                MessagingCenter.Send(this, MessageKey.CLIENT_CHANGED);
                await CoreMethods.PopViewModel();
            }
            tcs.SetResult(true);
        }
    }
}
