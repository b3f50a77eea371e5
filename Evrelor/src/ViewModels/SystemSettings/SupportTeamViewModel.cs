/*
 * Builds a read-only diagnostics list for a support screen and offers a switch between developer
 * and product mode. On init, the view model sets the switch button title from the current mode
 * flag, wires the switch command and fills ListInfo once. The list holds the app version, the
 * domain, paired Get/Set API version constants, per-user record counts from the local database,
 * the push token and one settings switch row. Header rows carry an empty value and group the rows
 * after them. TapToCopyCommand copies a row's value, and SwitchMode clears data, flips the mode
 * and replaces the main page.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Linq;
using System.Windows.Input;
using Evrelor.Constants;
using Evrelor.Models;
using Evrelor.Models.Response;
using Evrelor.ViewModels.Login;
using Plugin.FirebasePushNotification;
using Rg.Plugins.Popup.Services;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.ViewModels.SystemSettings
{
    public class SupportTeamViewModel : TinyViewModel
    {
        #region Properties

        /// <summary>
        /// Starts as an empty collection so LoadData can add to it at once; rows are only appended,
        /// never cleared, so each call to LoadData adds another full set.
        /// </summary>
        ObservableCollection<AppDBApiInfomation> listInfo = new ObservableCollection<AppDBApiInfomation>();

        /// <summary>
        /// The setter notifies only when the whole collection is replaced; single Adds are reported
        /// by the ObservableCollection itself.
        /// </summary>
        public ObservableCollection<AppDBApiInfomation> ListInfo
        {
            get => listInfo;
            set => SetProperty(ref listInfo, value);
        }

        /// <summary>
        /// Set in InitAsync with no change notification, so a later change would not reach a
        /// binding that has already read it.
        /// </summary>
        public string SwitchModeTitle { get; set; }

        #endregion

        #region Designer

        /// <summary>
        /// One display row, used for both header rows and value rows; the bool getters let the page
        /// pick a layout per row.
        /// </summary>
        public class AppDBApiInfomation
        {
            public bool isHeader { get; set; }
            public bool isNotHeader { get => !isHeader; }
            /// <summary>
            /// Case-sensitive match on type; the constructor defaults type to "text", so rows built
            /// without a type count as text rows.
            /// </summary>
            public bool isText { get => type.Equals("text"); }
            public bool isSwitch { get => type.Equals("switch"); }
            public string title { get; set; }
            public string info { get; set; }
            public string type { get; set; }
            /// <summary>
            /// Not stored per row: it reads and writes the shared Settings.SaveDeviceLog, so every
            /// row reports the same value and toggling the switch row changes the global setting
            /// directly.
            /// </summary>
            public bool saveDeviceLog { get => Settings.SaveDeviceLog; set => Settings.SaveDeviceLog = value; }

            /// <summary>
            /// Example: ("Settings", "", true) makes a header with an empty value; ("Enable device
            /// log", "0", false, "switch") makes a switch row.
            /// </summary>
            public AppDBApiInfomation(string title, string info, bool isHeader = false, string type = "text")
            {
                this.title = title;
                this.info = info;
                this.isHeader = isHeader;
                this.type = type;
            }
        }

        #endregion

        #region Commands

        /// <summary>
        /// Assigned in InitAsync rather than at construction, so it stays null until InitAsync has
        /// run.
        /// </summary>
        public ICommand SwitchModeCommand { get; private set; }

        /// <summary>
        /// A tap on a row's value copies it, as a tap on the row does (SupportTeamPage).
        /// </summary>
        public ICommand TapToCopyCommand { get; } = new Command<AppDBApiInfomation>(async row =>
        {
            // Copies the row's info string, the value column, not its title.
            await Clipboard.SetTextAsync(row.info);
            // Because of the await, the toast appears only after the clipboard write has
            // completed.
            Acr.UserDialogs.UserDialogs.Instance.Toast(new Acr.UserDialogs.ToastConfig("Value copied!"));
        });

        #endregion

        #region Methods

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);

            // The title names the target mode: with developer mode on it reads "Go Product Mode",
            // with it off "Go Developer Mode".
            SwitchModeTitle = $"Go {(Settings.IsDeveloperMode ? "Product" : "Developer")} Mode";
            SwitchModeCommand = new AwaitCommand(SwitchMode);

            // Runs last, after the title and command are set, and fills the list synchronously on
            // the calling thread.
            LoadData();
        }

        /// <summary>
        /// Adds rows in display order; each group is preceded by a header row with an empty value.
        /// </summary>
        void LoadData()
        {
            // Read once; every count below filters on this user's Id.
            LoginResponse CurrentUser = Settings.CurrentUser;

            //VERSIONS
            ListInfo.Add(new AppDBApiInfomation("App version", $"{AppInfo.VersionString}"));

            //API
            ListInfo.Add(new AppDBApiInfomation("Domain", $"{ApiURI.APP_DOMAIN}"));

            //API VERSION
            ListInfo.Add(new AppDBApiInfomation("API Version", "", true));

            // Each value is an ApiURI constant turned into text by interpolation.
            ListInfo.Add(new AppDBApiInfomation("API code version Get", $"{ApiURI.API_SERVER_TO_MOBILE_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API code version Set", $"{ApiURI.API_MOBILE_TO_SERVER_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API equipment Get", $"{ApiURI.API_SERVER_TO_MOBILE_EQUIPMENT_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API equipment Set", $"{ApiURI.API_MOBILE_TO_SERVER_EQUIPMENT_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API invoice/quote Get", $"{ApiURI.API_SERVER_TO_MOBILE_INVOICE_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API invoice/quote Set", $"{ApiURI.API_MOBILE_TO_SERVER_INVOICE_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API issue Get", $"{ApiURI.API_SERVER_TO_MOBILE_ISSUE_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API issue Set", $"{ApiURI.API_MOBILE_TO_SERVER_ISSUE_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API product Get", $"{ApiURI.API_SERVER_TO_MOBILE_PRODUCT_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API product Set", $"{ApiURI.API_MOBILE_TO_SERVER_PRODUCT_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API absence Get", $"{ApiURI.API_SERVER_TO_MOBILE_ABSENCE_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API absence Set", $"{ApiURI.API_MOBILE_TO_SERVER_ABSENCE_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API rating Get", $"{ApiURI.API_SERVER_TO_MOBILE_RATINGS_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API rating Set", $"{ApiURI.API_MOBILE_TO_SERVER_RATINGS_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API expence Get", $"{ApiURI.API_SERVER_TO_MOBILE_EXPENSE_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API expence Set", $"{ApiURI.API_MOBILE_TO_SERVER_EXPENSE_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API universal Get", $"{ApiURI.API_SERVER_TO_MOBILE_UNIVERSAL_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API universal Set", $"{ApiURI.API_SERVER_TO_MOBILE_UNIVERSAL_VERSION}"));

            ListInfo.Add(new AppDBApiInfomation("API geo Location Set", $"{ApiURI.API_SET_GEO_LOC_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API intervention assignation Set", $"{ApiURI.API_INTERVENTION_ASSIGNATION_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API intervention history Get", $"{ApiURI.API_INTERVENTION_HISTORY_VERSION}"));
            ListInfo.Add(new AppDBApiInfomation("API media Get", $"{ApiURI.API_MOBILE_TO_SERVER_MEDIA_VERSION}"));

            //MODULES
            ListInfo.Add(new AppDBApiInfomation("Number of modules", "", true));

            // Each count loads the whole table into memory with ToList and then filters on UserId.
            // For example, a table of 10 rows with 3 rows for this user shows "3".
            ListInfo.Add(new AppDBApiInfomation("Number of interventions", $"" +
                            $"{App.LocalDb.Table<Intervention>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of clients", $"" +
                            $"{App.LocalDb.Table<Client>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of medias", $"" +
                            $"{App.LocalDb.Table<Media>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of issues", $"" +
                            $"{App.LocalDb.Table<Issue>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of invoices / quotes", $"" +
                            $"{App.LocalDb.Table<Invoice>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of addresses", $"" +
                            $"{App.LocalDb.Table<Address>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of equipments", $"" +
                            $"{App.LocalDb.Table<Equipment>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of products", $"" +
                            $"{App.LocalDb.Table<Product>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of absences", $"" +
                            $"{App.LocalDb.Table<Absence>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            ListInfo.Add(new AppDBApiInfomation("Number of messages", $"" +
                            $"{App.LocalDb.Table<Message>().ToList().FindAll(c => c.UserId == CurrentUser.Id).Count}"));

            //NOTIFICATION FIREBASE
            ListInfo.Add(new AppDBApiInfomation("Firebase Notification", "", true));
            // Shows the token the push plugin holds now; a null token interpolates to an empty
            // string.
            ListInfo.Add(new AppDBApiInfomation("Firebase Token", $"{CrossFirebasePushNotification.Current.Token}"));

            //SETTINGS
            ListInfo.Add(new AppDBApiInfomation("Settings", "", true));
            // The switch's on/off state comes from saveDeviceLog, not from this row's info text.
            ListInfo.Add(new AppDBApiInfomation("Enable device log", $"0", false, "switch"));
        }

        /// <summary>
        /// Called through AwaitCommand with a TaskCompletionSource; the result is set on both
        /// paths, whether the user confirms or refuses.
        /// </summary>
        async void SwitchMode(object sender, TaskCompletionSource<bool> tcs)
        {
            // DisplayAlert returns true for the accept button; the title, message and button
            // labels are resolved from keys with GetValue.
            if (await CoreMethods.DisplayAlert(
                    "alert_title_switch_mode".GetValue(),
                    "alert_message_switch_mode".GetValue(),
                    "alert_message_ok".GetValue(),
                    "alert_message_no".GetValue()))
            {
                // The old value is captured before the clear and reload, and its negation is
                // written after them, so the new mode is the opposite of the one the user saw.
                bool oldSetting = Settings.IsDeveloperMode;

                App.ClearAllData();
                AppSettings.ReloadSetting();

                Settings.IsDeveloperMode = !oldSetting;
                // Replacing MainPage drops the current page stack, so the user starts again at the
                // workspace URL page in the new mode.
                Application.Current.MainPage = ViewModelResolver.ResolveViewModel<WorkspaceURLViewModel>();
            }

            // TrySetResult does not throw if the task has already been completed.
            tcs.TrySetResult(true);
        }

        #endregion
    }
}
