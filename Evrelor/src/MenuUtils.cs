/*
 * Drives the app's top-level navigation between modules picked from a side menu, plus sign-out.
 * The static fields hold the shared state: `lastPageId` holds the id of the module on screen,
 * `CurentPage` its root page, and `menuPage` a menu instance reused between openings.
 * `NavigateFromMenu` resolves a page for an id and installs it as the application's main page
 * inside a new navigation container. `OpenMenu` and `BackToCurrentPage` push and pop the menu on
 * that container's stack. `Forget` and `LogoutUser` reset this state when the user signs out.
 */
using Acr.UserDialogs;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.ViewModels.Absences;
using Evrelor.ViewModels.About;
using Evrelor.ViewModels.Addresses;
using Evrelor.ViewModels.Calendar;
using Evrelor.ViewModels.Customers;
using Evrelor.ViewModels.Equipments;
using Evrelor.ViewModels.Expenses;
using Evrelor.ViewModels.InterventionsNotAssigned;
using Evrelor.ViewModels.Interventions;
using Evrelor.ViewModels.Invoices;
using Evrelor.ViewModels.Issues;
using Evrelor.ViewModels.Login;
using Evrelor.ViewModels.Messages;
using Evrelor.ViewModels.Products;
using Evrelor.ViewModels.Quotes;
using Evrelor.ViewModels.SystemSettings;
using Evrelor.ViewModels.Tracking;
using Evrelor.ViewModels.Reminders;
using Evrelor.ViewModels.Works;
using System.Threading.Tasks;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor
{
    public static class MenuUtils
    {
        /// <summary>
        /// Starts at 0, so a request for id 0 before any switch is treated as the module already
        /// shown; `Forget` puts it back to 0.
        /// </summary>
        public static int lastPageId = 0;
        /// <summary>
        /// Resolved once when the class is first used; it is the page whose children are notified
        /// as popped on the first module switch.
        /// </summary>
        private static Page CurentPage = ViewModelResolver.ResolveViewModel<InterventionsViewModel>();
        /// <summary>
        /// Nulled by `Forget` and rebuilt lazily in `OpenMenu`.
        /// </summary>
        private static MenuNewPage menuPage = new MenuNewPage();

        /// <summary>
        /// `async void`, so callers cannot await the switch, and exceptions are handled only by the
        /// catch below.
        /// </summary>
        public static async void NavigateFromMenu(int id)
        {
            // Choosing the module already on screen does not rebuild it; the current navigation
            // stack is popped twice instead.
            if (lastPageId == id)
            {
                // Each call issues an unawaited, unanimated pop.
                BackToCurrentPage();
                BackToCurrentPage();
                return;
            }

            try
            {
                // Stays null for log-out and for unknown ids, so those leave the main page and
                // `lastPageId` unchanged.
                Page page = null;
                switch (id)
                {
                    case (int)MenuItemType.Interventions: //Interventions WS
                        Settings.SendTrackingEvent("Module Intervention Clicked");
                        page = ViewModelResolver.ResolveViewModel<InterventionsViewModel>();
                        break;
                    case 1: //Intervention Map View
                        page = ViewModelResolver.ResolveViewModel<InterventionMapViewViewModel>();
                        break;
                    case (int)MenuItemType.InterventionsNotAssigned: //Interventions not assigned
                        page = ViewModelResolver.ResolveViewModel<InterventionsNotAssignedViewModel>();
                        break;
                    case (int)MenuItemType.Calendar: //Calendar
                        page = ViewModelResolver.ResolveViewModel<CalendarViewModel>();
                        break;
                    case (int)MenuItemType.Quote: //Quotes
                        Settings.SendTrackingEvent("Module Quote Clicked");
                        page = ViewModelResolver.ResolveViewModel<QuotesViewModel>();
                        break;
                    case (int)MenuItemType.Invoice: //Invoice
                        Settings.SendTrackingEvent("Module Invoice Clicked");
                        page = ViewModelResolver.ResolveViewModel<InvoicesViewModel>();
                        break;
                    case (int)MenuItemType.Issue: //Issues
                        Settings.SendTrackingEvent("Module Issue Clicked");
                        page = ViewModelResolver.ResolveViewModel<IssuesViewModel>();
                        break;
                    case (int)MenuItemType.Messages: //Messages
                        Settings.SendTrackingEvent("Module Messages Clicked");
                        page = ViewModelResolver.ResolveViewModel<MessagesViewModel>();
                        break;
                    case (int)MenuItemType.Customers: //Customers
                        Settings.SendTrackingEvent("Module Customers Clicked");
                        page = ViewModelResolver.ResolveViewModel<CustomersViewModel>();
                        break;
                    case (int)MenuItemType.Addresses: //Addresses
                        Settings.SendTrackingEvent("Module Addresses Clicked");
                        page = ViewModelResolver.ResolveViewModel<AddressesViewModel>();
                        break;
                    case (int)MenuItemType.Equipment: //Equipments
                        Settings.SendTrackingEvent("Module Equipment Clicked");
                        page = ViewModelResolver.ResolveViewModel<EquipmentsViewModel>();
                        break;
                    case (int)MenuItemType.Products: //Products
                        Settings.SendTrackingEvent("Module Products Clicked");
                        page = ViewModelResolver.ResolveViewModel<ProductsViewModel>();
                        break;
                    case (int)MenuItemType.Tracking: //Track
                        Settings.SendTrackingEvent("Module Tracking Clicked");
                        page = ViewModelResolver.ResolveViewModel<TrackingViewModel>();
                        break;
                    case (int)MenuItemType.Settings: //Settings
                        page = ViewModelResolver.ResolveViewModel<SettingsViewModel>();
                        break;
                    case (int)MenuItemType.About: //About
                        page = ViewModelResolver.ResolveViewModel<AboutViewModel>();
                        break;
                    case 15: //Absences
                        page = ViewModelResolver.ResolveViewModel<AbsencesViewModel>();
                        break;
                    case (int)MenuItemType.AbsenceRequest: //Absences Requests
                        page = ViewModelResolver.ResolveViewModel<AbsenceRequestsViewModel>();
                        break;
                    case (int)MenuItemType.Expense: //Expenses
                        page = ViewModelResolver.ResolveViewModel<ExpensesViewModel>();
                        break;
                    case (int)MenuItemType.LogOut: //Log out
                        // Not awaited, since `LogOut` is `async void`: the confirmation dialog is
                        // shown and this method carries on at once with `page` still null.
                        LogOut();
                        break;
                    default:
                        break;
                }

                // The outgoing page's children are told they were popped before the page is
                // dropped, because replacing `MainPage` pops nothing itself.
                if (page != null)
                {
                    if (CurentPage is NavigationPage)
                    {
                        ((NavigationPage)CurentPage).NotifyAllChildrenPopped();
                    }

                    if (CurentPage is INavigationService)
                    {
                        ((INavigationService)CurentPage).NotifyChildrenPageWasPopped();
                    }

                    // `CurentPage` is the bare module page, not the container, so the next switch
                    // checks the module page's own type.
                    CurentPage = page;

                    // A fresh container is built on every switch, so any pages pushed onto the
                    // previous stack, including the menu, go with the old container.
                    Application.Current.MainPage = new NavigationContainer(CurentPage)
                    {
                        BarBackgroundColor = Color.FromHex("#3a66c5"),
                        BarTextColor = Color.White
                    };

                    // Set only after the new page is installed, so a failure while resolving or
                    // installing keeps the previous id and the same item can be retried.
                    lastPageId = id;

                    if (Device.RuntimePlatform == Device.Android)
                    {
                        // Only on Android does the method finish after a 100 ms pause.
                        await Task.Delay(100);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The error is shown as an alert on whatever main page is current, and the stack
                // trace is then written to the device log.
                await Application.Current.MainPage.DisplayAlert("alert_title_error".GetValue(), ex.GetBaseException().Message, "alert_message_ok".GetValue());
                StorageHelper.SaveLogToDevice("CRASH App:" + ex.StackTrace);
            }
        }

        public static void BackToCurrentPage()
        {
            // Not awaited; with nothing to pop, the outcome depends on the navigation
            // implementation.
            Application.Current.MainPage.Navigation.PopAsync(false);
        }

        /// <summary>
        /// The same menu page instance is reused on every open; after a module switch it is still
        /// the child of the dropped container, so it is detached before the push.
        /// </summary>
        public static void OpenMenu()
        {
            // Rebuilt here only after `Forget` has nulled it, so the menu is constructed on first
            // open after sign-in.
            menuPage = menuPage ?? new MenuNewPage();
            menuPage.Parent = null;
            // Pushed without animation and not awaited.
            Application.Current.MainPage.Navigation.PushAsync(menuPage, false); ;
        }

        /// <summary>
        /// Forgets the signed-out user's module and menu (App.ClearAllData); the next OpenMenu
        /// builds the menu of whoever signs in then.
        /// </summary>
        public static void Forget()
        {
            // Resetting to 0 makes the next `NavigateFromMenu` call with a non-zero id always
            // rebuild its module, even if the id matches the one before sign-out.
            lastPageId = 0;
            menuPage = null;
            // Replaced with an empty list rather than null.
            Settings.MenuItems = new System.Collections.Generic.List<Models.HomeMenuItem>();
        }

        private static async void LogOut()
        {
            // The four texts are localisation keys looked up through `GetValue`; `result` is true
            // only when the user picks the "yes" button.
            var result = await Application.Current.MainPage.DisplayAlert("alert_title_log_out".GetValue(), "alert_message_log_out_confirm".GetValue(), "alert_message_yes".GetValue(), "alert_message_no".GetValue());

            if (result)
            {
                LogoutUser();
            }
        }

        public static void LogoutUser()
        {
            // The loading indicator stays up while files are deleted off the main thread.
            UserDialogs.Instance.Loading("alert_message_logging".GetValue()).Show();

            Task.Run(async () =>
            {
                // The deletion result is returned but never inspected by the continuation.
                var deleted = await StorageHelper.DeleteAllFile();
                return deleted;
            }).ContinueWith(task =>
            {
                // Dialog, storage and page changes are marshalled back to the UI thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    UserDialogs.Instance.Loading().Hide();

                    SecureStorage.RemoveAll();
                    App.ClearAllData();
                    // The workspace page is set directly, not wrapped in a `NavigationContainer`
                    // as module pages are.
                    Application.Current.MainPage = ViewModelResolver.ResolveViewModel<WorkspaceURLViewModel>();
                });
            });
        }

    }
}
