/*
 * Creates a new address or edits an existing one, then writes it to the local database marked for
 * sync. InitAsync picks the mode from the navigation parameters. In edit mode it loads the given
 * address and finds its client in the local Client table; in new mode it builds a fresh address
 * linked to an optional preselected client. A client chosen later arrives through the
 * CLIENT_SELECTED message, subscribed while the page is pushed, and the coordinates are held as
 * strings filled by geocoding, by the device location or by a reset to zero. SaveAddress
 * validates, converts those strings back to numbers, inserts or updates, broadcasts
 * ADDRESS_CHANGED and pops the page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Evrelor.Helpers;
using Evrelor.Models;

using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Evrelor.ViewModels.Shared;
using System.Linq;
using Acr.UserDialogs;
using Evrelor.Services;
using Xamarin.Essentials;

namespace Evrelor.ViewModels.Addresses
{
    public class NewAddressViewModel : TinyViewModel
    {
        private int mode;
        private string latitude;
        private string longitude;
        private Client client;
        private Address address;

        /// <summary>
        /// Read once at construction; the SETTINGS_CHANGED handler refreshes it when the
        /// terminology changes.
        /// </summary>
        private string titleAddress = Settings.Terminology.GetAddressSingularName;
        public string TitleAddress
        {
            get { return titleAddress; }
            set { SetProperty(ref titleAddress, value); }
        }

        /// <summary>
        /// Chosen once at construction, and the first matching check wins: six singular terminology
        /// names map to fixed French titles, a plural name of Sites maps to another, and any other
        /// name goes into the translated format string with the singular name lower-cased. It is
        /// not recomputed when settings change, so the refreshed Title in new mode reuses this
        /// value.
        /// </summary>
        private string labelTitlePage = Settings.Terminology.GetAddressSingularName == "Emplacement" ? "Nouvel emplacement" :
                                        Settings.Terminology.GetAddressSingularName == "Contact" ? "Nouveau contact" :
                                        Settings.Terminology.GetAddressSingularName == "Chantier" ? "Nouveau chantier" :
                                        Settings.Terminology.GetAddressSingularName == "Locataire" ? "Nouveau locataire" :
                                        Settings.Terminology.GetAddressSingularName == "Utilisateur" ? "Nouvel utilisateur" :
                                        Settings.Terminology.GetAddressSingularName == "Logement" ? "Nouveau logement" :
                                        Settings.Terminology.GetAddressName == "Sites" ? "Nouveau site" : string.Format("page_title_new_address".TranslateExtension(), Settings.Terminology.GetAddressSingularName.ToLower());
        public string LabelTitlePage
        {
            get { return labelTitlePage; }
            set { SetProperty(ref labelTitlePage, value); }
        }

        /// <summary>
        /// Captured when the view model is created and set as UserId on new addresses.
        /// </summary>
        private readonly int CurrentUserId = Settings.CurrentUserId;
        public int Mode
        {
            get { return mode; }
            set { SetProperty(ref mode, value); }
        }

        public string Latitude
        {
            get { return latitude; }
            set { SetProperty(ref latitude, value); }
        }

        public string Longitude
        {
            get { return longitude; }
            set { SetProperty(ref longitude, value); }
        }

        public Client Client
        {
            get { return client; }
            set { SetProperty(ref client, value); }
        }

        public Address Address
        {
            get { return address; }
            set { SetProperty(ref address, value); }
        }

        public ICommand SaveAddressCommand { get; private set; }

        public ICommand OnClientFocusedCommand { get; private set; }
       
        public ICommand FindAddressCommand { get; private set; }

        public ICommand RefreshCommand { get; private set; }

        public ICommand ResetCommand { get; private set; }

        public NewAddressViewModel()
        {
            SaveAddressCommand = new AwaitCommand(SaveAddress);
            OnClientFocusedCommand = new AwaitCommand(OnClientFocused);
            FindAddressCommand = new AwaitCommand(FindThisAddress);
            RefreshCommand = new AwaitCommand(RefreshLatLong);
            ResetCommand = new AwaitCommand(ResetLatLong);
        }

        public override void OnPageCreated()
        {
            base.OnPageCreated();

            // Unsubscribing first stops a repeated OnPageCreated from attaching a second handler
            // for this instance.
            MessagingCenter.Unsubscribe<SyncDataService>(this, Constants.MessageKey.SETTINGS_CHANGED);
            MessagingCenter.Subscribe<SyncDataService>(this, Constants.MessageKey.SETTINGS_CHANGED, (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    TitleAddress = Settings.Terminology.GetAddressSingularName;

                    // Edit-mode titles show the address code, so a singular name of Chantier and
                    // code 42 give "Chantier #42"; new mode falls back to LabelTitlePage.
                    if (Mode != (int)Common.EditMode.New)
                        Title = Settings.Terminology.GetAddressSingularName + " #" + Address.Code;

                    else
                        Title = LabelTitlePage;
                });
            });
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);

            // The ?? applies only when no parameters were passed at all; GetValue<int> returns a
            // plain int, so when parameters exist they decide the mode themselves.
            Mode = parameters?.GetValue<int>(Constants.ContentKey.NEW_CUSTOMER_MODE) ?? (int)Common.EditMode.New;


            if (Mode != (int)Common.EditMode.New)
            {
                // Edit mode needs SELECTED_ADDRESS, because Address.Code is read on the next line.
                Address = parameters?.GetValue<Address>(Constants.ContentKey.SELECTED_ADDRESS)?.DeepCopy();
                Title = Settings.Terminology.GetAddressSingularName + " #" + Address.Code;
                Latitude = $"{Address.Latitude}";
                Longitude = $"{Address.Longitude}";

                // Reads the whole Client table and takes the first client that matches either the
                // local Guid, when neither side is Guid.Empty, or a positive server id. For
                // example, an address with an empty FkClientAppliId and FkClientServerId 15
                // matches the client whose ServerId is 15; with no match, Client stays unset.
                var _client = App.LocalDb.Table<Client>().ToList().Find(i => ((!i.Id.Equals(Guid.Empty) && !Address.FkClientAppliId.Equals(Guid.Empty)) && i.Id.Equals(Address.FkClientAppliId)) || (i.ServerId > 0 && i.ServerId == Address.FkClientServerId));

                if (_client != null)
                {
                    Client = _client;
                }
            }
            else
            {
                Title = LabelTitlePage;
                // A new record gets a fresh Guid and the current user's id; the form and
                // SaveAddress fill in the rest.
                Address = new Address { Id = Guid.NewGuid(), UserId = CurrentUserId };
                Client = parameters?.GetValue<Client>(Constants.ContentKey.SELECTED_CUSTOMER);
                 
                // Copies the preselected client's ids onto the new address; without
                // SELECTED_CUSTOMER the address stays unlinked until a lookup result arrives.
                OnClientSelected(null, Client); 
            }

        }

        public override void OnPushed(NavigationParameters parameters)
        {
            base.OnPushed(parameters);
            // Selections from ClientLookUpViewModel are accepted only between push and pop, since
            // OnPopped removes this subscription.
            MessagingCenter.Subscribe<ClientLookUpViewModel, Client>(this, Constants.MessageKey.CLIENT_SELECTED, OnClientSelected);
        }

        public override void OnPopped()
        {
            base.OnPopped();

            MessagingCenter.Unsubscribe<ClientLookUpViewModel, Client>(this, Constants.MessageKey.CLIENT_SELECTED);
        }

        private async void OnClientFocused(object sender, TaskCompletionSource<bool> tcs)
        {
            // The chosen client comes back through the CLIENT_SELECTED message, not as a return
            // value; tcs resolves once the push completes.
            await CoreMethods.PushViewModel<ClientLookUpViewModel>();
            tcs.TrySetResult(true);
        }

        private async void FindThisAddress(object sender, TaskCompletionSource<bool> tcs)
        {
            // Geocoding needs the AddressWithPostalAndVille text; when it is blank, the method
            // stops with an alert before any lookup.
            if (string.IsNullOrWhiteSpace(Address.AddressWithPostalAndVille))
            {
                await CoreMethods.DisplayAlert("error".TranslateExtension(), $"Please fill the address!", "ok".TranslateExtension());
                tcs.TrySetResult(true);
                return;
            }
            try
            {
                var locations = await Geocoding.GetLocationsAsync(Address.AddressWithPostalAndVille);

                var location = locations?.FirstOrDefault();

                if (location != null)
                {
                    // Only the first result is used; a result with latitude or longitude at 0
                    // leaves the current values untouched, while no result at all sets both to 0.
                    if (location.Latitude != 0 && location.Longitude != 0)
                    {
                        Latitude = $"{location.Latitude}";
                        Longitude = $"{location.Longitude}";
                    }
                }
                else
                {
                    Latitude = $"{0}";
                    Longitude = $"{0}";
                }
            }
            catch (Exception ex)
            {
                // A geocoding failure also resets both values to 0 before the alert.
                Latitude = $"{0}";
                Longitude = $"{0}";

                await CoreMethods.DisplayAlert("error".TranslateExtension(), "Unable to get location!", "ok".TranslateExtension());

                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
            }

            tcs.TrySetResult(true);
        }

        private async void RefreshLatLong(object sender, TaskCompletionSource<bool> tcs)
        {
            // Without permission nothing changes and the command simply completes.
            bool isGetLocationPermission = await LocationHelper.CheckLocationPermission(true);

            if (isGetLocationPermission)
            {
                try
                {
                    // The last known location may be a cached fix rather than a fresh one; a null
                    // result resets both values to 0 and shows an alert.
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    if (location != null)
                    {
                        Latitude = $"{location.Latitude}";
                        Longitude = $"{location.Longitude}";

                        System.Console.WriteLine($"Latitude: {location.Latitude}, Longitude: {location.Longitude}, Altitude: {location.Altitude}");
                    }
                    else
                    {
                        Latitude = $"{0}";
                        Longitude = $"{0}";

                        await CoreMethods.DisplayAlert("error".TranslateExtension(), "Unable to get location!", "ok".TranslateExtension());
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // Handle not supported on device exception
                    await CoreMethods.DisplayAlert("error".TranslateExtension(), "Device is not support get location!", "ok".TranslateExtension());

                    StorageHelper.SaveLogToDevice($"CRASH App:{fnsEx.StackTrace}");
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    // Handle not enabled on device exception
                    await CoreMethods.DisplayAlert("error".TranslateExtension(), "Device is not support enable location!", "ok".TranslateExtension());

                    StorageHelper.SaveLogToDevice($"CRASH App:{fneEx.StackTrace}");
                }
                catch (PermissionException pEx)
                {
                    // Handle permission exception
                    await CoreMethods.DisplayAlert("error".TranslateExtension(), "Location permission is not enable for app!", "ok".TranslateExtension());

                    StorageHelper.SaveLogToDevice($"CRASH App:{pEx.StackTrace}");
                }
                catch (Exception ex)
                {
                    // Unable to get location
                    await CoreMethods.DisplayAlert("error".TranslateExtension(), "Unable to get location!", "ok".TranslateExtension());

                    StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
                }
            }
            tcs.TrySetResult(true);
        }

        private void ResetLatLong(object sender, TaskCompletionSource<bool> tcs)
        {
            // Zero stands for no coordinates throughout this class, and SaveAddress stores it as 0
            // too.
            Latitude = $"{0}";
            Longitude = $"{0}";

            tcs.TrySetResult(true);
        }

        private void OnClientSelected(ClientLookUpViewModel sender, Client value)
        {
            // A null value clears Client but keeps whatever client ids the address already holds.
            Client = value;
            if (Client != null)
            {
                Address.FkClientAppliId = Client.Id;
                Address.FkClientServerId = Client.ServerId;
            }
        }

        private bool ValidateInput()
        {
            // Checks run in order and stop at the first failure, so only one alert shows; the
            // alerts are not awaited, so false returns while the dialog is still open.
            if (string.IsNullOrWhiteSpace(Address.Adresse))
            {
                CoreMethods.DisplayAlert("", "Le champ \"Site\" est obligatoire", "ok".TranslateExtension());
                return false;
            }

            if (Client == null)
            {
                CoreMethods.DisplayAlert("", "Le champ \"Client\" est obligatoire", "ok".TranslateExtension());
                return false;
            }


            return true;
        }

        private async void SaveAddress(object sender, TaskCompletionSource<bool> tcs)
        {
            try
            {
                if (!ValidateInput())
                {
                    tcs.TrySetResult(true);
                    return;
                }

                // Every save, new or edited, sets IsToSync.
                Address.IsToSync = true;
                Address.Latitude = string.IsNullOrEmpty(Latitude) ? 0 : Convert.ToDouble(Latitude);
                Address.Longitude = string.IsNullOrEmpty(Longitude) ? 0 : Convert.ToDouble(Longitude);

                if (Mode != (int)Common.EditMode.New)   // Save Info
                {
                    Address.EditDate = DateTime.UtcNow;

                    // Update and Insert return the number of affected rows; 0 ends the save
                    // without a message and the page stays open.
                    if (App.LocalDb.Update(Address) == 0)
                    {
                        tcs.TrySetResult(true);
                        return;
                    }
                }
                else
                {
                    // ValidateInput has already required a client, so a client chosen after
                    // InitAsync is linked here as well.
                    if (Client != null)
                    {
                        Address.FkClientAppliId = Client.Id;
                        Address.FkClientServerId = Client.ServerId;
                    }

                    // New addresses are created active, with matching add and edit dates in UTC.
                    Address.AddDate = DateTime.UtcNow;
                    Address.EditDate = DateTime.UtcNow;
                    Address.IsActif = 1;

                    if (App.LocalDb.Insert(Address) == 0)
                    {
                        tcs.TrySetResult(true);
                        return;
                    }
                }

                // Sent twice, once with the Address payload and once without, so subscribers
                // registered for either signature learn of the change.
                MessagingCenter.Send(this, Constants.MessageKey.ADDRESS_CHANGED, Address);
                MessagingCenter.Send(this, Constants.MessageKey.ADDRESS_CHANGED);

                // The page closes only after a successful write and both messages.
                await CoreMethods.PopViewModel();
            }
            catch (Exception ex)
            {
                await CoreMethods.DisplayAlert("error".TranslateExtension(), ex.Message, "ok".TranslateExtension());

                StorageHelper.SaveLogToDevice($"CRASH App:{ex.StackTrace}");
            }
            finally
            {
                // Completes the command on every path; where an early return already resolved tcs,
                // this TrySetResult is a no-op.
                tcs.TrySetResult(true);
            }
        }

    }
}
