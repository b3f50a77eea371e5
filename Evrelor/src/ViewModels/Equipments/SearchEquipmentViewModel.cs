using System;
using System.Collections.Generic;
using System.Windows.Input;
using TinyMVVM;
using Xamarin.Forms;
using Evrelor.ViewModels.Shared;
using Evrelor.Models;
using Xamarin.Forms.Extensions;
using System.Collections.ObjectModel;
using System.Linq;
using Evrelor.Services;
using System.Threading.Tasks;
using Evrelor.Constants;
using Acr.UserDialogs;
using Evrelor.Helpers;
using Plugin.Media.Abstractions;
using System.Threading;
using Evrelor.IServices;

namespace Evrelor.ViewModels.Equipments
{
    public class SearchEquipmentViewModel : BaseViewModel
    {
        /// <summary>
        /// Backs both equipment searches and the single-equipment detail fetch in ViewEquipment.
        /// </summary>
        private readonly IEquipmentService equipmentService;

        /// <summary>
        /// Read from the terminology settings at construction and refreshed on the main thread
        /// whenever SyncDataService sends SETTINGS_CHANGED.
        /// </summary>
        string textClientSingularName = Settings.Terminology.GetClientSingularName;
        public string TextClientSingularName
        {
            get { return textClientSingularName; }
            set { SetProperty(ref textClientSingularName, value); }
        }

        /// <summary>
        /// A new search replaces this collection, while LoadMoreEquipment appends to it. Its Count
        /// therefore doubles as the paging offset.
        /// </summary>
        ObservableCollection<Equipment> listEquipment = new ObservableCollection<Equipment>();
        public ObservableCollection<Equipment> ListEquipment
        {
            get { return listEquipment; }
            set { SetProperty(ref listEquipment, value); }
        }

        /// <summary>
        /// These three values are the search filters. A request reaches the service only when
        /// SearchKey is non-blank or the client or address has a ServerId above zero. An unset
        /// client or address is sent as id 0.
        /// </summary>
        Client selectedClient = null;
        Address selectedAddress = null;
        string searchKey = null;

        public Client SelectedClient
        {
            get
            {
                return selectedClient;
            }
            set
            {
                SetProperty(ref selectedClient, value);
            }
        }

        public Address SelectedAddress
        {
            get
            {
                return selectedAddress;
            }
            set
            {
                SetProperty(ref selectedAddress, value);
            }
        }

        public string SearchKey
        {
            get
            {
                return searchKey;
            }
            set
            {
                // The onChanged callback restarts the debounced search, so scanning a QR code or
                // typing both refresh the list through the same path.
                SetProperty(ref searchKey, value, onChanged: OnsearchKeyChanged);
            }

        }

        /// <summary>
        /// Each AwaitCommand handler receives a TaskCompletionSource and completes it with
        /// TrySetResult. LoadMoreEquipment is a plain Command and guards itself with isLoadingMore
        /// instead.
        /// </summary>
        public SearchEquipmentViewModel(IEquipmentService equipmentService)
        {
            this.equipmentService = equipmentService;
            OnClientFocusedCommand = new AwaitCommand(OnClientFocused);
            OnAddresseFocusedCommand = new AwaitCommand(OnAddresseFocused);
            ViewEquipmentCommand = new AwaitCommand<Equipment>(ViewEquipment);
            CancelSearchCommand = new AwaitCommand(CancelSearch);
            ScanQRCommand = new AwaitCommand(ScanQR);
            LoadMoreEquipmentCommand = new Command(LoadMoreEquipment);
        }

        /// <summary>
        /// Set when a load-more fetch starts and cleared on the main thread when it ends. Triggers
        /// arriving in between, such as repeated end-of-list events, are dropped instead of
        /// fetching the same page twice.
        /// </summary>
        bool isLoadingMore;

        void LoadMoreEquipment()
        {
            if (isLoadingMore)
            {
                return;
            }
            isLoadingMore = true;
            // The offset is the number of items already shown, so with 250 items loaded the
            // request asks for up to 100 items starting at offset 250. ListEquipment.Count is read
            // on the background thread.
            Task<List<Equipment>>.Run(async () =>
            {
                if (!string.IsNullOrWhiteSpace(SearchKey)
                    || (SelectedClient != null && SelectedClient.ServerId > 0) || (SelectedAddress != null && SelectedAddress.ServerId > 0))
                {
                    var items = await equipmentService.SearchEquipments(SearchKey, clientId: SelectedClient != null ? SelectedClient.ServerId : 0, 
                        adresseId: SelectedAddress != null ? SelectedAddress.ServerId : 0, offset: ListEquipment.Count, limit: 100);
                    return items;
                }
                // With no filter set there is nothing to page, so an empty list is returned and
                // nothing is appended.
                return new List<Equipment>();
            })
            .ContinueWith((Task<List<Equipment>> task) =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        ListEquipment.AddRange(task.Result);
                    }
                    else if (task.IsFaulted)
                    {
                        CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), task.Exception.GetBaseException().Message, TranslateExtension.GetValue("ok"));
                    }
                    // Both flags are reset whatever the outcome, so a failed page can be retried
                    // by the next trigger.
                    IsBusy = false;
                    isLoadingMore = false;
                });
            });
        }
        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
            // The list is re-queried only if an EQUIPMENT_CHANGED message arrived while another
            // page was on top. Returning without changes keeps the current results and scroll
            // position.
            if (isIssueChanged)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    OnsearchKeyChanged();

                    isIssueChanged = false;
                });
            }
        }

        public override void OnPageCreated()
        {
            base.OnPageCreated();
            // Lookup pages report their choice back through these messages. Both the new-equipment
            // and detail view models send EQUIPMENT_CHANGED, which only marks the list as stale.
            this.RegisterMessagingCenter<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED, OnClientSelected);
            this.RegisterMessagingCenter<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED, OnAddressSelected);
            this.RegisterMessagingCenter<NewEquipmentViewModel>(this, MessageKey.EQUIPMENT_CHANGED, OnEquipmentChanged);
            this.RegisterMessagingCenter<EquipmentDetailViewModel>(this, MessageKey.EQUIPMENT_CHANGED, OnEquipmentChanged);

            // Unsubscribing first keeps a repeated OnPageCreated from registering a second
            // SETTINGS_CHANGED handler for this instance.
            MessagingCenter.Unsubscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, MessageKey.SETTINGS_CHANGED, (SyncDataService sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TextClientSingularName = Settings.Terminology.GetClientSingularName;
                });
            });
        }


        public override void OnPopped()
        {
            base.OnPopped();
            // These four removals mirror the registrations in OnPageCreated, so a popped page no
            // longer reacts to lookup or equipment messages.
            MessagingCenter.Unsubscribe<ClientLookUpViewModel, Client>(this, MessageKey.CLIENT_SELECTED);
            MessagingCenter.Unsubscribe<AddressLookUpViewModel, Address>(this, MessageKey.ADDRESS_SELECTED);
            MessagingCenter.Unsubscribe<NewEquipmentViewModel>(this, MessageKey.EQUIPMENT_CHANGED);
            MessagingCenter.Unsubscribe<EquipmentDetailViewModel>(this, MessageKey.EQUIPMENT_CHANGED);
        }

        void OnEquipmentChanged(object sender)
        {
            isIssueChanged = true;
        }

        void ViewEquipment(Equipment equipment, TaskCompletionSource<bool> tcs)
        {
            // The loading dialog stays up until the continuation hides it on the main thread,
            // whichever way the fetch ends.
            UserDialogs.Instance.Loading(TranslateExtension.GetValue("message_loading"), null, null, true).Show();

            Task<Equipment>.Run(async () =>
            {
                // The list item is used only for its Id. The detail page receives this freshly
                // fetched equipment, not the list entry.
                var result = await equipmentService.GetEquipmentDetail(equipment.Id);
                return result;
            })
            .ContinueWith((Task<Equipment> task) =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    UserDialogs.Instance.Loading().Hide();
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        try
                        {
                            var parameters = new NavigationParameters()
                            {
                                { ContentKey.SELECTED_EQUIPMENT, task.Result }
                            };
                            // The search page is popped before the detail page is pushed, so the
                            // detail page takes its place rather than stacking on top of it.
                            await CoreMethods.PopViewModel(false, true);
                            await CoreMethods.PushViewModel<EquipmentDetailViewModel>(parameters, false, true);
                        }
                        catch (Exception ex)
                        {
                            await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), ex.Message, TranslateExtension.GetValue("ok"));
                            // Navigation errors are shown to the user and their stack trace is
                            // written to the device log.
                            StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
                        }
                    }
                    else if (task.IsFaulted)
                    {
                        await CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), task.Exception.GetBaseException().Message, TranslateExtension.GetValue("ok"));
                    }
                    // Completing the source after the dialog or navigation lets the command finish
                    // only once this whole flow is done.
                    tcs.TrySetResult(true);
                });
            });
        }



        private async void ScanQR(object sender, TaskCompletionSource<bool> tcs)
        {
            // The command is released before the camera opens, so the scan itself does not keep it
            // busy.
            tcs.TrySetResult(true);

            var cameraFound = await CameraHelper.CheckCameraPermission();
            if (cameraFound)
            {
                var barcode =
                await BarcodeHelper.Instance.ScanGeneralBarcode();
                if (!string.IsNullOrEmpty(barcode))
                {
                    // For equipment codes, the first "id=" match is taken and its three-character
                    // prefix is dropped, so "...type=equipement&id=42" yields the key "42". Other
                    // non-empty barcodes become the key as scanned. Either assignment starts a
                    // search through the SearchKey setter.
                    if (barcode.Contains("type=equipement&id="))
                    {
                        var matches = System.Text.RegularExpressions.Regex.Matches(barcode, "id=\\d*", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                        if (matches != null && matches.Count > 0)
                        {
                            try
                            {
                                SearchKey = matches[0].Value.Substring(3);
                            }
                            catch
                            {
                                SearchKey = barcode;
                            }
                        }
                        else
                        {
                            SearchKey = barcode;
                        }
                    }
                    else
                    {
                        SearchKey = barcode;
                    }
                }
            }
        }

        /// <summary>
        /// isIssueChanged is set by equipment-change messages and consumed in ViewIsAppearing. cts
        /// belongs to the most recent search and is replaced on every call.
        /// </summary>
        bool isIssueChanged;
        CancellationTokenSource cts;

        /// <summary>
        /// This is the debounced full search. It runs on key changes, client or address selection,
        /// and returning after an equipment change. Each call cancels its predecessor, clears the
        /// list, waits 500 ms, then replaces the list with the first page of results.
        /// </summary>
        void OnsearchKeyChanged()
        {
            if (IsDisposing)
            {
                return;
            }

            // Cancelling stops a search that is still in its 500 ms wait. A search already
            // past the wait still finishes, but its result is not applied.
            if (cts != null)
            {
                cts.Cancel();
            }

            if (ListEquipment == null)
            {
                ListEquipment = new List<Equipment>().ToObservableCollection();
            }
            // Clearing immediately removes stale results while the new search waits out its delay.
            ListEquipment.Clear();

            cts = new CancellationTokenSource();
            var token = cts.Token;

            Task<List<Equipment>>.Run(async () =>
            {
                // With three keystrokes 200 ms apart, the first two delays are cancelled and only
                // the last search reaches the service. A cancelled delay leaves the task Canceled,
                // so the continuation takes neither branch and stays silent.
                await Task.Delay(500, token);
                if (!string.IsNullOrWhiteSpace(SearchKey)
                    || (SelectedClient != null && SelectedClient.ServerId > 0) || (SelectedAddress != null && SelectedAddress.ServerId > 0))
                {
                    // This search always starts at offset 0. LoadMoreEquipment then continues from
                    // however many items this call returned.
                    var items = await equipmentService.SearchEquipments(SearchKey, clientId: SelectedClient != null ? SelectedClient.ServerId : 0, adresseId: SelectedAddress != null ? SelectedAddress.ServerId : 0, offset: 0, limit: 0);
                    return items;
                }
                return new List<Equipment>();
            }, token)
            .ContinueWith((Task<List<Equipment>> task) =>
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    if (task.Status == TaskStatus.RanToCompletion && !token.IsCancellationRequested)
                    {
                        // Assigning a new collection swaps the bound instance. The explicit
                        // notification is raised as well.
                        ListEquipment = task.Result.ToObservableCollection();
                        OnPropertyChanged(nameof(ListEquipment));
                    }
                    else if (task.IsFaulted && !token.IsCancellationRequested)
                    {
                        CoreMethods.DisplayAlert(TranslateExtension.GetValue("error"), task.Exception?.GetBaseException().Message, TranslateExtension.GetValue("ok"));
                    }
                });
            });

        }

        async void CancelSearch(object sender, TaskCompletionSource<bool> tcs)
        {
            // The command completes only after the page has been popped.
            await CoreMethods.PopViewModel(false, true);
            tcs.TrySetResult(true);
        }

        async void OnClientFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            await CoreMethods.PushViewModel<ClientLookUpViewModel>(false, true);
            tcs.TrySetResult(true);
        }

        async void OnAddresseFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            // The current client, possibly null, is handed to the address lookup under
            // SELECTED_CUSTOMER.
            var parameters = new NavigationParameters()
            {
                { ContentKey.SELECTED_CUSTOMER, SelectedClient }
            };
            await CoreMethods.PushViewModel<AddressLookUpViewModel>(parameters, false, true);
            tcs.TrySetResult(true);
        }

        void OnClientSelected(object sender, Client client)
        {
            SelectedClient = client;

            // All local addresses are loaded and filtered in memory. An address belongs to the
            // client when its FkClientServerId is positive and equals the client's ServerId, or
            // when its FkClientAppliId is non-empty and equals the client's local Id. For example,
            // a client with ServerId 7 matches an address with FkClientServerId 7.
            var customerAddress = App.LocalDb.Table<Address>()
                .ToList().FindAll(a => (a.FkClientServerId > 0 && a.FkClientServerId == SelectedClient.ServerId) 
                || (!a.FkClientAppliId.Equals(Guid.Empty) && a.FkClientAppliId.Equals(SelectedClient.Id)));

            if (customerAddress != null && customerAddress.Count > 0)
            {
                // The first matching address is chosen automatically. OnAddressSelected starts a
                // search of its own, which the call below then cancels through cts.
                OnAddressSelected(null, customerAddress.First());
            }
            else
            {
                SelectedAddress = null;
            }
            // The Title and FullAddress notifications refresh any bindings on the selected
            // objects.
            SelectedClient.OnPropertyChanged(nameof(SelectedClient.Title));
            OnsearchKeyChanged();
        }

        void OnAddressSelected(object sender, Address address)
        {
            // The address is dereferenced right after assignment, so both callers pass a non-null
            // address.
            SelectedAddress = address;

            SelectedAddress.OnPropertyChanged(nameof(SelectedAddress.FullAddress));
            OnsearchKeyChanged();
        }

        /// <summary>
        /// These commands are exposed for the view to bind to and are assigned once in the
        /// constructor.
        /// </summary>
        public ICommand OnClientFocusedCommand { get; private set; }
        public ICommand OnAddresseFocusedCommand { get; private set; }
        public ICommand ViewEquipmentCommand { get; set; }
        public ICommand CancelSearchCommand { get; set; }
        public ICommand ScanQRCommand { get; set; }
        public ICommand LoadMoreEquipmentCommand { get; set; }
    }
}
