using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Evrelor.IServices;
using Evrelor.Models;
using Evrelor.Services;
using Evrelor.ViewModels.Interventions;
using Evrelor.ViewModels.Login;
using Evrelor.Views.Popups;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using SQLite;
using TinyMVVM;
using TinyMVVM.IoC;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
namespace Evrelor
{
    /// <summary>
    /// The shared application: resources, language, local database, services and the first page.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Every table of the local database; created at start and emptied by ClearAllData.
        /// </summary>
        static readonly Type[] Tables =
        {
            typeof(Absence), typeof(AbsenceType), typeof(Address), typeof(Bottle), typeof(Category), typeof(Cerfa15497), typeof(Cerfa15497New), typeof(Cerfa15497NatureR),
            typeof(CerfaBottle), typeof(Client), typeof(Contract), typeof(Equipment), typeof(EquipmentCategory),
            typeof(Expense), typeof(ExpenseCategory), typeof(ExpenseProduct), typeof(Filiale), typeof(Gamme), typeof(GroupMember),
            typeof(Intervention), typeof(InterventionCategory), typeof(InterventionTask), typeof(Invoice), typeof(InvoiceLine), typeof(Issue), typeof(IssueReply), typeof(LinkEquipmentGamme),
            typeof(LinkInterventionEquipment), typeof(LinkInterventionIssue), typeof(LinkInterventionProduct), typeof(LinkInterventionTask), typeof(LinkInterventionVehicle),
            typeof(LinkIssueEquipment), typeof(Media), typeof(MediaLink),
            typeof(Message), typeof(Product), typeof(Ratings), typeof(Setting), typeof(SettingItem),
            typeof(Tracking), typeof(TrackingCategory),
            typeof(Unite), typeof(UniteItem), typeof(UniteLink), typeof(UniversalMg), typeof(UniversalMi),
            typeof(User), typeof(Vehicle),
        };

        /// <summary>
        /// Starts of a signed-in user before the rating prompt first shows, and the days it then
        /// waits before showing again while the app is not rated.
        /// </summary>
        const int RatingStartCount = 5;
        const int RatingDelayDays = 7;

        public static SQLiteConnection LocalDb { get; set; }

        public static JsonSerializerSettings DefaultDeserializeSettings { get; set; }

        /// <summary>
        /// The workspace checked on the workspace page, used by the sign-in.
        /// </summary>
        public static string WorkspaceName { get; set; }

        public App()
        {
            InitializeComponent();

            TranslateExtension.CurrentCultureInfo = Preferences.Get("AppLanguage", "") == "en_US"
                ? new CultureInfo("en-US")
                : new CultureInfo("fr-FR");

            DefaultDeserializeSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Ignore
            };

            LocalDb = OpenLocalDb();
            RegisterServices();

            MainPage = FirstPage();
        }

        /// <summary>
        /// Opens the database in the app's data folder and creates the tables it lacks. FullMutex,
        /// because services use the connection from several threads.
        /// </summary>
        public static SQLiteConnection OpenLocalDb()
        {
            var folder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            Directory.CreateDirectory(folder);
            var db = new SQLiteConnection(Path.Combine(folder, "evrelor.db3"),
                SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            foreach (var table in Tables)
            {
                db.CreateTable(table);
            }
            return db;
        }

        static void RegisterServices()
        {
            TinyIOC.Container.Register<ILoginService, LoginService>();
            TinyIOC.Container.Register<ISyncDataService, SyncDataService>();
            TinyIOC.Container.Register<IInterventionService, InterventionService>();
            TinyIOC.Container.Register<IAddressService, AddressService>();
            TinyIOC.Container.Register<IClientService, ClientService>();
            TinyIOC.Container.Register<IGroupService, GroupService>();
            TinyIOC.Container.Register<IProductService, ProductService>();
            TinyIOC.Container.Register<IEquipmentService, EquipmentService>();
            TinyIOC.Container.Register<IRatingsService, RatingsService>();
            TinyIOC.Container.Register<IInvoiceService, InvoiceService>();
            TinyIOC.Container.Register<IIssueService, IssueService>();
            TinyIOC.Container.Register<IMessageService, MessageService>();
            TinyIOC.Container.Register<IUniversalService, UniversalService>();
            TinyIOC.Container.Register<ITrackingService, TrackingService>();
            TinyIOC.Container.Register<IExpenseService, ExpenseService>();
            TinyIOC.Container.Register<IAbsenceService, AbsenceService>();
            TinyIOC.Container.Register<ISyncEquipmentService, SyncEquipmentService>();
            TinyIOC.Container.Register<ISyncProductService, SyncProductService>();
            TinyIOC.Container.Register<ISyncIssueService, SyncIssueService>();
            TinyIOC.Container.Register<ISyncRatingsService, SyncRatingsService>();
            TinyIOC.Container.Register<ISyncAbsenceService, SyncAbsenceService>();
            TinyIOC.Container.Register<ISyncInvoiceService, SyncInvoiceService>();
            TinyIOC.Container.Register<ISyncMessageService, SyncMessageService>();
            TinyIOC.Container.Register<ISyncUniversalService, SyncUniversalService>();
            TinyIOC.Container.Register<ISyncTrackingService, SyncTrackingService>();
            TinyIOC.Container.Register<ISyncExpenseService, SyncExpenseService>();
            TinyIOC.Container.Register<ISyncCustomFieldService, SyncCustomFieldService>();
            TinyIOC.Container.Register<ISyncCustomFieldValueInterventionService, SyncCustomFieldValueInterventionService>();
            TinyIOC.Container.Register<ISyncCustomFieldValueInvoiceService, SyncCustomFieldValueInvoiceService>();
            TinyIOC.Container.Register<ISyncCustomFieldValueIssueService, SyncCustomFieldValueIssueService>();
            TinyIOC.Container.Register<ISyncCustomFieldValueEquipmentService, SyncCustomFieldValueEquipmentService>();
        }

        /// <summary>
        /// The signed-in user's home: the Interventions list in its navigation bar.
        /// </summary>
        public static Page InterventionsPage()
        {
            return new NavigationContainer(ViewModelResolver.ResolveViewModel<InterventionsViewModel>())
            {
                BarBackgroundColor = Color.FromHex("#3a66c5"),
                BarTextColor = Color.White
            };
        }

        /// <summary>
        /// The Interventions list for a signed-in user, else the Guide until a language was chosen, then the workspace page until someone signs in.
        /// </summary>
        static Page FirstPage()
        {
            if (Settings.LoggedIn && Settings.CurrentUser.Id > 0)
            {
                return InterventionsPage();
            }
            if (string.IsNullOrEmpty(Preferences.Get("AppLanguage", "")))
            {
                return ViewModelResolver.ResolveViewModel<GuideViewModel>();
            }
            return ViewModelResolver.ResolveViewModel<WorkspaceURLViewModel>();
        }

        protected override void OnStart()
        {
            base.OnStart();
            PutPushToken();
            OpenWidgetIntervention();
            AskForRating();
        }

        protected override void OnResume()
        {
            base.OnResume();
            PutPushToken();
            OpenWidgetIntervention();
        }

        /// <summary>
        /// Gives the server the device's push token for the signed-in user, once for each token:
        /// Settings keeps the token the server took (CurrentAppId) and that it took it (TokenPutted).
        /// </summary>
        async void PutPushToken()
        {
            var token = CrossFirebasePushNotification.Current.Token;
            if (!Settings.LoggedIn || Settings.CurrentUser.Id <= 0 || string.IsNullOrEmpty(token)
                || (Settings.TokenPutted && Settings.CurrentAppId == token))
            {
                return;
            }
            var response = await new NotificaionService().putToken(token);
            if (response.ok)
            {
                Settings.CurrentAppId = token;
                Settings.TokenPutted = true;
            }
        }

        /// <summary>
        /// The home-screen widget stores the tapped intervention's id and starts the app; the map's
        /// view model opens it, on INTERVENTION_DETAIL or when the map appears, so the map is pushed
        /// when none is open.
        /// </summary>
        void OpenWidgetIntervention()
        {
            if (!Settings.LoggedIn || Settings.CurrentUser.Id <= 0 || string.IsNullOrWhiteSpace(Preferences.Get("interventionId", "")))
            {
                return;
            }
            if (MainPage.Navigation.NavigationStack.Any(p => p.BindingContext is InterventionMapViewViewModel))
            {
                MessagingCenter.Send(this, Constants.MessageKey.INTERVENTION_DETAIL);
            }
            else
            {
                MainPage.Navigation.PushAsync(ViewModelResolver.ResolveViewModel<InterventionMapViewViewModel>());
            }
        }

        /// <summary>
        /// Counts the start of a signed-in user; from the fifth on, shows the rating prompt unless
        /// the app was rated or the prompt showed within its delay.
        /// </summary>
        void AskForRating()
        {
            if (!Settings.LoggedIn || Settings.CurrentUser.Id <= 0)
            {
                return;
            }
            Settings.LoggedInCount++;
            if (Settings.IsRated || Settings.LoggedInCount < RatingStartCount || DateTime.Now < Settings.ShowedRatingDate.AddDays(RatingDelayDays))
            {
                return;
            }
            Settings.ShowedRatingDate = DateTime.Now;
            DependencyService.Get<IPopupService>()?.ShowContent(new RatingPopup());
        }

        /// <summary>
        /// Forgets the account: every local row, every stored setting and the menu.
        /// </summary>
        public static void ClearAllData()
        {
            foreach (var table in Tables)
            {
                LocalDb.DeleteAll(LocalDb.GetMapping(table));
            }
            Settings.ClearEverything();
            Settings.RemoveCurrentUser();
            MenuUtils.Forget();
        }
    }
}
