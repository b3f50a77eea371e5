/*
 * Backs the detail page of one address. InitAsync takes the address from the navigation
 * parameters, sets the title, subscribes to ADDRESS_CHANGED from the address form and starts
 * LoadRelations. Each read runs in a background task, and its result is applied on the main thread
 * only if the Address it was started for is still the current Address, so results read for a
 * replaced address are dropped. LoadRelations and LoadMoreInterventions share hasMore to page the
 * interventions. The commands push other view models or open the maps app or mail, and each ends
 * by completing its TaskCompletionSource.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Customers;
using Evrelor.ViewModels.Interventions;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using static Evrelor.Constants.MessageKey;

namespace Evrelor.ViewModels.Addresses
{
    /// <summary>
    /// One address (site): its fields, "open map" once it has coordinates, its customer and the
    /// interventions at the address (ten at a time as the page scrolls). The toolbar's edit button
    /// opens the address form; a saved change shows here at once.
    /// </summary>
    public class AddressDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Interventions read at a time.
        /// </summary>
        private const int PageSize = 10;

        /// <summary>
        /// Reads the address, its customer and its interventions; the intervention service is used
        /// only to read a tapped intervention again.
        /// </summary>
        private readonly IAddressService addressService;
        private readonly IInterventionService interventionService;

        /// <summary>
        /// The last page of interventions read was full, so another may follow.
        /// </summary>
        private bool hasMore;
        /// <summary>
        /// True from the start of a next-page read until its result is handled on the main thread,
        /// so further scroll events don't start a second read at the same offset.
        /// </summary>
        private bool isLoadingMore;

        private Address address;
        public Address Address
        {
            get => address;
            set => SetProperty(ref address, value);
        }

        /// <summary>
        /// The terminology labels are read once, when the view model is built; nothing here sets
        /// them again.
        /// </summary>
        private string labelAddress = Settings.Terminology.GetAddressSingularName;
        public string LabelAddress
        {
            get => labelAddress;
            set => SetProperty(ref labelAddress, value);
        }

        private string titleClient = Settings.Terminology.GetClientSingularName;
        public string TitleClient
        {
            get => titleClient;
            set => SetProperty(ref titleClient, value);
        }

        private string labelTextInterventions = Settings.Terminology.GetInterventionName;
        public string LabelTextInterventions
        {
            get => labelTextInterventions;
            set => SetProperty(ref labelTextInterventions, value);
        }

        public string AddressSocieteName => AppSettings.AddressSocieteName;

        public string ButtonTextAddIntervention => Settings.Terminology.GetTitleAddNewIntervention;

        public bool IsVisibleButtonAddIntervention => Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Create);

        /// <summary>
        /// The address may be changed (the page's edit button binds this name).
        /// </summary>
        public bool AllowCreateEditClient => Settings.HasPermission(MODULE_ROLE.Address, USER_PERMISSION.Edit_All);

        /// <summary>
        /// Holds zero or one customer (see LoadRelations); it is a collection so the page can bind
        /// it as a list.
        /// </summary>
        private ObservableCollection<Client> listClient = new ObservableCollection<Client>();
        public ObservableCollection<Client> ListClient
        {
            get => listClient;
            set => SetProperty(ref listClient, value);
        }

        private ObservableCollection<Intervention> listIntervention = new ObservableCollection<Intervention>();
        public ObservableCollection<Intervention> ListIntervention
        {
            get => listIntervention;
            set => SetProperty(ref listIntervention, value);
        }

        public ICommand EditAddressCommand { get; set; }
        public ICommand LoadMoreScrolledBottomCommand { get; set; }
        public ICommand OpenMapCommand { get; set; }
        public ICommand ViewClientCommand { get; set; }
        public ICommand SendMailCommand { get; set; }
        public ICommand ViewInterventionCommand { get; set; }
        public ICommand AddInterventionCommand { get; set; }

        public AddressDetailViewModel(IAddressService addressService, IInterventionService interventionService)
        {
            this.addressService = addressService;
            this.interventionService = interventionService;
            EditAddressCommand = new AwaitCommand(EditAddress);
            // A plain Command, because LoadMoreInterventions returns at once and guards itself
            // with hasMore and isLoadingMore instead of a completion source.
            LoadMoreScrolledBottomCommand = new Command(LoadMoreInterventions);
            OpenMapCommand = new AwaitCommand(OpenMap);
            ViewClientCommand = new AwaitCommand<Client>(ViewClient);
            SendMailCommand = new AwaitCommand<Client>(SendMail);
            ViewInterventionCommand = new AwaitCommand<Intervention>(ViewIntervention);
            AddInterventionCommand = new AwaitCommand(AddIntervention);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // Missing parameters or a missing entry fall back to an empty Address, so SetTitle and
            // LoadRelations still have an object to read.
            Address = parameters?.GetValue<Address>(Constants.ContentKey.SELECTED_ADDRESS) ?? new Address();
            SetTitle();
            // A save in NewAddressViewModel sends ADDRESS_CHANGED, and Reload then reads the saved
            // row by Id; the subscription lasts until OnPopped.
            RegisterMessagingCenter<NewAddressViewModel>(this, ADDRESS_CHANGED, sender => Reload());
            LoadRelations();
        }

        public override void OnPopped()
        {
            base.OnPopped();
            // Without this, a page already closed would keep reloading on later address saves.
            MessagingCenter.Unsubscribe<NewAddressViewModel>(this, ADDRESS_CHANGED);
        }

        private void SetTitle()
        {
            // With an address name of "Site" and Code "A12" the title reads "Site #A12".
            Title = Settings.Terminology.GetAddressSingularName + " #" + Address.Code;
        }

        /// <summary>
        /// The address as saved by the form, then its customer and interventions again.
        /// </summary>
        private void Reload()
        {
            // The Id is copied before the task starts, so the read uses the address shown when the
            // message arrived.
            var id = Address.Id;
            Task.Run(() => addressService.GetAddress(id)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A failed read, or one that returns null, leaves the shown address and lists
                    // as they were.
                    if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                    {
                        Address = task.Result;
                        SetTitle();
                        // Address is replaced before this call, so any earlier LoadRelations or
                        // next-page read still running for the old object finds it no longer
                        // current and drops its result.
                        LoadRelations();
                    }
                });
            });
        }

        /// <summary>
        /// Reads the customer and the first page of interventions in the background.
        /// </summary>
        private void LoadRelations()
        {
            // Captured so the main-thread step can tell whether Reload replaced Address while the
            // reads ran.
            var current = Address;
            // The customer and the first page are read one after the other in a single task and
            // shown together.
            Task.Run(async () => new
            {
                Client = await addressService.GetClient(current),
                Interventions = await addressService.GetInterventions(current, 0, PageSize)
            }).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (task.Status != TaskStatus.RanToCompletion || current != Address)
                    {
                        return;
                    }
                    // A null customer gives an empty list, so the customer section shows no row.
                    ListClient = (task.Result.Client == null ? new List<Client>() : new List<Client> { task.Result.Client }).ToObservableCollection();
                    ListIntervention = task.Result.Interventions.ToObservableCollection();
                    // With PageSize 10, a first page of 10 rows sets hasMore and lets scrolling
                    // read more; 7 rows clear it and end the paging.
                    hasMore = task.Result.Interventions.Count == PageSize;
                });
            });
        }

        /// <summary>
        /// The next interventions, after those shown, while the last page read was full.
        /// </summary>
        private void LoadMoreInterventions(object sender)
        {
            // Drops scroll events when the last page was short or a read is still running.
            if (!hasMore || isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            var current = Address;
            // The offset is the number of rows already shown: after two full pages, the third read
            // starts at 20.
            var offset = ListIntervention.Count;
            Task.Run(() => addressService.GetInterventions(current, offset, PageSize)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var ok = task.Status == TaskStatus.RanToCompletion && current == Address;
                    // A failed read, or one for a replaced address, clears hasMore, so paging
                    // stops until LoadRelations reads the first page again.
                    hasMore = ok && task.Result.Count == PageSize;
                    if (ok)
                    {
                        foreach (var intervention in task.Result)
                        {
                            ListIntervention.Add(intervention);
                        }
                    }
                    // Cleared whatever the outcome, and on the main thread like the check above,
                    // so the next scroll can read again.
                    isLoadingMore = false;
                });
            });
        }

        private async void EditAddress(object sender, TaskCompletionSource<bool> tcs)
        {
            // Opens the form in Modify mode on this address; a save there comes back through
            // ADDRESS_CHANGED and Reload.
            await CoreMethods.PushViewModel<NewAddressViewModel>(new NavigationParameters
            {
                { Constants.ContentKey.NEW_CUSTOMER_MODE, (int)Common.EditMode.Modify },
                { Constants.ContentKey.SELECTED_ADDRESS, Address }
            });
            tcs.SetResult(true);
        }

        /// <summary>
        /// The device's maps app at the address's coordinates, named after its company.
        /// </summary>
        private async void OpenMap(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // The stored coordinates are passed as they are; the pin is labelled with Societe
                // or, when that is blank, FullAddress.
                await Xamarin.Essentials.Map.OpenAsync(Address.Latitude, Address.Longitude,
                    new Xamarin.Essentials.MapLaunchOptions { Name = string.IsNullOrWhiteSpace(Address.Societe) ? Address.FullAddress : Address.Societe });
            }
            catch (Exception ex)
            {
                // A failure is only written to the device log; the user gets no message.
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
            // Reached on both paths, so the command's task completes even after a failure.
            tcs.SetResult(true);
        }

        private async void ViewClient(Client client, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<CustomerDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_CUSTOMER, client } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// A new message to the tapped customer's e-mail address.
        /// </summary>
        private async void SendMail(Client client, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // A null customer or blank e-mail does nothing; otherwise the trimmed e-mail is
                // the only recipient, with two empty strings for the other arguments.
                if (!string.IsNullOrWhiteSpace(client?.Email))
                {
                    await SendEmailAndCC.Instance.SendEmail("", "", new List<string> { client.Email.Trim() });
                }
            }
            catch (Exception ex)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                // Unlike OpenMap, a failure here also shows a toast with the localized text.
                UserDialogs.Instance.Toast(new ToastConfig("alert_message_cant_send_email".GetValue()));
            }
            tcs.SetResult(true);
        }

        /// <summary>
        /// A tapped intervention opens its detail, read again with all its relations.
        /// </summary>
        private async void ViewIntervention(Intervention sender, TaskCompletionSource<bool> tcs)
        {
            // The tapped row is read again by Id; if that read gives null, nothing opens.
            var intervention = await interventionService.GetIntervention(sender.Id);
            if (intervention != null)
            {
                await CoreMethods.PushViewModel<InterventionDetailViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_INTERVENTION, intervention } });
            }
            tcs.SetResult(true);
        }

        /// <summary>
        /// The intervention form for a new intervention at this address (for its customer).
        /// </summary>
        private async void AddIntervention(object sender, TaskCompletionSource<bool> tcs)
        {
            // Only the address is passed to the form.
            await CoreMethods.PushViewModel<NewInterventionViewModel>(new NavigationParameters { { Constants.ContentKey.SELECTED_ADDRESS, Address } });
            tcs.SetResult(true);
        }
    }
}
