/*
 * Backs the detail page of one customer. InitAsync takes the customer from the navigation
 * parameters, or an empty Client, and sets the title. Each time the view appears, Reload reads the
 * customer and its first page of interventions again in a background task and applies them on the
 * main thread. Setting Client raises change notices for the technician and manager names, and
 * setting ListIntervention raises one for the filtered ListMesIntervention. LoadMoreInterventions
 * appends later pages while hasMore holds, guarded by isLoadingMore. The other commands push view
 * models or open mail and the phone dialer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.ViewModels.Addresses;
using Evrelor.ViewModels.Interventions;
using Plugin.Messaging;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Customers
{
    /// <summary>
    /// One customer: its contact lines (a tap on the e-mail writes to it, on a phone dials it), its
    /// technicians and managers, its addresses, its interventions on the device and those among
    /// them assigned to the user (a tap opens the intervention). Read again each time the page
    /// shows, so an edit or a new address shows on return.
    /// </summary>
    public class CustomerDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Interventions read at a time; the next ones come as the page is scrolled to its end.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>
        /// Reads the customer and its interventions; the intervention service only reads a tapped
        /// intervention again.
        /// </summary>
        private readonly IClientService clientService;
        private readonly IInterventionService interventionService;

        /// <summary>
        /// Set only when the last page read held exactly PageSize rows; cleared by a short, failed
        /// or stale read.
        /// </summary>
        private bool hasMore;
        /// <summary>
        /// True while a next-page read is running, so repeated scroll events don't start duplicate
        /// reads.
        /// </summary>
        private bool isLoadingMore;

        private Client client;
        public Client Client
        {
            get => client;
            // Intervenants and Managers are computed from the customer's id lists, so replacing
            // Client announces both.
            set => SetProperty(ref client, value, onChanged: () => OnPropertyChanged(nameof(Intervenants), nameof(Managers)));
        }

        private ObservableCollection<Intervention> listIntervention = new ObservableCollection<Intervention>();
        public ObservableCollection<Intervention> ListIntervention
        {
            get => listIntervention;
            // ListMesIntervention is computed from this collection, so replacing it announces that
            // list too.
            set => SetProperty(ref listIntervention, value, onChanged: () => OnPropertyChanged(nameof(ListMesIntervention)));
        }

        /// <summary>
        /// The interventions read that are assigned to the user ("My interventions").
        /// </summary>
        public List<Intervention> ListMesIntervention => ListIntervention.Where(i => i.FkUserServerlId == CurrentUser.Id || i.FkUserAppId == CurrentUser.Uuid).ToList();

        public string IntervenantsDesc => Settings.Terminology.GetUserName;

        /// <summary>
        /// Names in the order of IntervenantIds; a null customer or null ids give an empty string.
        /// </summary>
        public string Intervenants => UserNames(Client?.IntervenantIds);

        public string ManagerDesc => "label_text_managers".GetValue();

        public string Managers => UserNames(Client?.ManagerIds);

        /// <summary>
        /// Any one of the three edit permissions allows editing.
        /// </summary>
        public bool AllowCreateEditClient => Settings.HasPermission(MODULE_ROLE.Client, USER_PERMISSION.Edit_All)
            || Settings.HasPermission(MODULE_ROLE.Client, USER_PERMISSION.Edit_Created)
            || Settings.HasPermission(MODULE_ROLE.Client, USER_PERMISSION.Edit_Assigned);

        public string AddressSocieteName => AppSettings.AddressSocieteName;

        public string LabelAddress => Settings.Terminology.GetAddressName;

        public string ButtonTextAddAddress => Settings.Terminology.GetTitleAddNewAddress;

        public string LabelTextInterventions => Settings.Terminology.GetInterventionName;

        public string LabelTextMesInterventions => "label_text_my_interventions".GetValue();

        public string ButtonTextAddIntervention => Settings.Terminology.GetTitleAddNewIntervention;

        public bool IsVisibleButtonAddIntervention => Settings.HasPermission(MODULE_ROLE.Intervention, USER_PERMISSION.Create);

        public ICommand EditClientCommand { get; private set; }
        public ICommand LoadMoreScrolledBottomCommand { get; private set; }
        public ICommand SendMailCommand { get; private set; }
        public ICommand OpenPhoneCall { get; private set; }
        public ICommand ViewAddressCommand { get; private set; }
        public ICommand AddAddressCommand { get; private set; }
        public ICommand ViewInterventionCommand { get; private set; }
        public ICommand AddInterventionCommand { get; private set; }

        public CustomerDetailViewModel(IClientService clientService, IInterventionService interventionService)
        {
            this.clientService = clientService;
            this.interventionService = interventionService;
            EditClientCommand = new AwaitCommand(EditClient);
            LoadMoreScrolledBottomCommand = new Command(LoadMoreInterventions);
            SendMailCommand = new AwaitCommand(SendMail);
            OpenPhoneCall = new AwaitCommand<string>(OnPhoneCall);
            ViewAddressCommand = new AwaitCommand<Address>(ViewAddress);
            AddAddressCommand = new AwaitCommand(AddAddress);
            ViewInterventionCommand = new AwaitCommand<Intervention>(ViewIntervention);
            AddInterventionCommand = new AwaitCommand(AddIntervention);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            // Missing parameters fall back to an empty Client; the page's data comes from Reload
            // on appearing.
            Client = parameters?.GetValue<Client>(ContentKey.SELECTED_CUSTOMER) ?? new Client();
            Title = Client.Title;
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // Runs on the first appearance too, so the initial lists come from here, and returning
            // from the edit or new-address forms shows fresh data.
            Reload();
        }

        /// <summary>
        /// The customer with its addresses, then the first page of its interventions.
        /// </summary>
        private void Reload()
        {
            // The Id is copied before the task starts, so the read concerns the customer shown
            // when the page appeared.
            var id = Client.Id;
            Task.Run(async () =>
            {
                var read = await clientService.GetClient(id);
                // Interventions are read only when the customer still exists; the tuple carries
                // both results to the main thread.
                var interventions = read == null ? null : await clientService.GetClientInterventions(read, 0, PageSize);
                return Tuple.Create(read, interventions);
            }).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // A failed read, or a customer gone from the device, keeps what is shown.
                    if (task.Status != TaskStatus.RanToCompletion || task.Result.Item1 == null)
                    {
                        return;
                    }
                    Client = task.Result.Item1;
                    Title = Client.Title;
                    ListIntervention = task.Result.Item2.ToObservableCollection();
                    // With PageSize 100, a first page of 100 rows lets scrolling read from offset
                    // 100; 40 rows end the paging.
                    hasMore = task.Result.Item2.Count == PageSize;
                });
            });
        }

        /// <summary>
        /// The next interventions, while the last page read was full.
        /// </summary>
        private void LoadMoreInterventions(object sender)
        {
            if (!hasMore || isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            // Captured so a page read for a customer that Reload has since replaced is dropped.
            var current = Client;
            var offset = ListIntervention.Count;
            Task.Run(() => clientService.GetClientInterventions(current, offset, PageSize)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    var ok = task.Status == TaskStatus.RanToCompletion && current == Client;
                    // A failed or stale read clears hasMore until Reload reads the first page
                    // again.
                    hasMore = ok && task.Result.Count == PageSize;
                    if (ok)
                    {
                        foreach (var intervention in task.Result)
                        {
                            ListIntervention.Add(intervention);
                        }
                        // Adding rows doesn't go through the ListIntervention setter, so
                        // ListMesIntervention is announced here to pick up the new rows.
                        OnPropertyChanged(nameof(ListMesIntervention));
                    }
                    // Cleared on every outcome, so the next scroll can read again.
                    isLoadingMore = false;
                });
            });
        }

        /// <summary>
        /// The names of the users whose server ids the text lists ("11,12"), in that order.
        /// </summary>
        private string UserNames(string ids)
        {
            // The signed-in user's rows of the local User table are read once per call. Each id is
            // trimmed and matched against ServerId as text, and unknown ids or users without a
            // name are left out. For example, "11, 12,99" with users 11 and 12 known gives their
            // two names joined by ", ".
            var userId = CurrentUser.Id;
            var users = App.LocalDb.Table<User>().Where(u => u.UserId == userId).ToList();
            return string.Join(", ", (ids ?? "").Split(',')
                .Select(id => users.FirstOrDefault(u => u.ServerId.ToString() == id.Trim())?.FullName)
                .Where(name => !string.IsNullOrEmpty(name)));
        }

        private async void EditClient(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<NewCustomerViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Client } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// A new message to the customer's e-mail (several addresses may be separated by commas).
        /// </summary>
        private async void SendMail(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // The e-mail text is split on commas, trimmed, and empty pieces are dropped: two
                // addresses followed by a trailing comma give two recipients.
                var sendTo = (Client?.Email ?? "").Split(',').Select(e => e.Trim()).Where(e => e.Length > 0).ToList();
                if (sendTo.Count > 0)
                {
                    // The messaging plugin is asked first whether mail can be sent; if not, a
                    // toast says so.
                    if (CrossMessaging.Current.EmailMessenger.CanSendEmail)
                    {
                        await SendEmailAndCC.Instance.SendEmail("", "", sendTo);
                    }
                    else
                    {
                        UserDialogs.Instance.Toast(new ToastConfig("alert_message_cant_send_email".GetValue()));
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure is only written to the device log.
                StorageHelper.SaveLogToDevice("CRASH App:" + exception.StackTrace);
            }
            tcs.SetResult(true);
        }

        private void OnPhoneCall(string number, TaskCompletionSource<bool> tcs)
        {
            try
            {
                // The number is passed through ValidPhoneNumber before the dialer opens; an
                // exception from either call is caught and logged.
                PhoneDialer.Open(number.ValidPhoneNumber());
            }
            catch (Exception exception)
            {
                StorageHelper.SaveLogToDevice($"CRASH App:{exception.StackTrace}");
            }
            tcs.SetResult(true);
        }

        private async void ViewAddress(Address address, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<AddressDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_ADDRESS, address } });
            tcs.SetResult(true);
        }

        private async void AddAddress(object sender, TaskCompletionSource<bool> tcs)
        {
            // The customer is passed to the address form; on return, ViewIsAppearing reloads, so
            // the new address shows.
            await CoreMethods.PushViewModel<NewAddressViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Client } });
            tcs.SetResult(true);
        }

        /// <summary>
        /// A tapped row opens its intervention's detail, read again with all its relations.
        /// </summary>
        private async void ViewIntervention(Intervention sender, TaskCompletionSource<bool> tcs)
        {
            // The tapped row is read again by Id; if that read gives null, nothing opens.
            var intervention = await interventionService.GetIntervention(sender.Id);
            if (intervention != null)
            {
                await CoreMethods.PushViewModel<InterventionDetailViewModel>(new NavigationParameters { { ContentKey.SELECTED_INTERVENTION, intervention } });
            }
            tcs.SetResult(true);
        }

        private async void AddIntervention(object sender, TaskCompletionSource<bool> tcs)
        {
            // Only the customer is passed to the intervention form.
            await CoreMethods.PushViewModel<NewInterventionViewModel>(new NavigationParameters { { ContentKey.SELECTED_CUSTOMER, Client } });
            tcs.SetResult(true);
        }
    }
}
