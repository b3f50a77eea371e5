/*
 * Signs the user in. Login checks the form, calls the login service on a worker thread, then on
 * the main thread either shows an alert or records the session in Settings and hands over to
 * FirstSync, whose success replaces the app's main page. IsBusy is raised before each long step
 * and lowered in every completion path, so taps during a call do nothing. The workspace is read
 * from App.WorkspaceName at the moment of login.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Helpers;
using Evrelor.IServices;
using Evrelor.Models.Response;
using Evrelor.Views.Popups;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Login
{
    /// <summary>
    /// Signs the user in to the workspace chosen on the workspace page.
    /// </summary>
    public class LoginViewModel : BaseViewModel
    {
        private readonly ILoginService loginService;

        private string userName;
        public string UserName
        {
            get => userName;
            set => SetProperty(ref userName, value);
        }

        private string password;
        public string Password
        {
            get => password;
            set => SetProperty(ref password, value);
        }

        public string WorkspaceName => App.WorkspaceName;

        public ICommand LoginCommand { get; set; }

        public LoginViewModel(ILoginService loginService)
        {
            this.loginService = loginService;
            LoginCommand = new Command(Login);
        }

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Title = TranslateExtension.GetValue("page_title_login");
        }

        private void Login()
        {
            if (IsBusy || !ConnectivityHelper.IsNetworkAvailable(true))
            {
                return;
            }
            // The user name must contain non-blank text, but the password only has to be
            // non-empty, so a password of spaces passes and is sent exactly as typed.
            if (string.IsNullOrWhiteSpace(UserName) || string.IsNullOrEmpty(Password))
            {
                CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_error"),
                    TranslateExtension.GetValue("error_fulfill_login"),
                    TranslateExtension.GetValue("alert_message_ok"));
                return;
            }
            IsBusy = true;
            UserDialogs.Instance.Loading(TranslateExtension.GetValue("loading_text_loggin")).Show();
            var account = App.WorkspaceName;
            var user = UserName.Trim();
            var pwd = Password;
            // The continuation runs for every outcome of the task, including a faulted one, and
            // switches to the main thread because it touches bound properties, dialogs and
            // Settings.
            Task.Run(() => loginService.Login(account, user, pwd)).ContinueWith(task =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    UserDialogs.Instance.Loading().Hide();
                    // A refused sign-in answers a user without id; a failed request has no result.
                    LoginResponse response = task.Status == TaskStatus.RanToCompletion ? task.Result : null;
                    // An id of zero or below counts as a refused sign-in, just like a missing
                    // response. For example, a response with Id 0 shows the credentials alert and
                    // nothing is stored.
                    if (response == null || response.Id <= 0)
                    {
                        CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_authentication_fail"),
                            TranslateExtension.GetValue("alert_message_wrong_user_credentials"),
                            TranslateExtension.GetValue("alert_message_ok"));
                        return;
                    }
                    // Settings are written before the sync so that it runs as the new user.
                    // LoggedIn is set last; FirstSync turns it off again if the sync fails,
                    // leaving the other stored values in place.
                    Settings.CurrentAccount = account;
                    Settings.CurrentUserName = user;
                    Settings.CurrentPassword = pwd;
                    Settings.CurrentUserId = response.Id;
                    Settings.CurrentUser = response;
                    Settings.RolRestrictions = response.RoleRestrictions ?? new List<string>();
                    Settings.LoggedIn = true;
                    FirstSync();
                });
            });
        }

        /// <summary>
        /// Downloads everything for the new user under the progress screen, then opens the
        /// Interventions list; a failed sync signs the user out again.
        /// </summary>
        private void FirstSync()
        {
            IsBusy = true;
            var popup = DependencyService.Get<IPopupService>();
            // When no popup service is registered, the null-conditional calls skip the progress
            // screen and the sync still runs.
            popup?.ShowContent(new LoadingScreen(), true);
            syncService.SyncFromServer(1, () =>
            {
                popup?.HideContent();
                IsBusy = false;
                // Replacing MainPage instead of pushing a page removes the login page from
                // navigation, so back cannot return to it.
                Application.Current.MainPage = App.InterventionsPage();
            }, error =>
            {
                popup?.HideContent();
                IsBusy = false;
                Settings.LoggedIn = false;
                CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_error"),
                    TranslateExtension.GetValue("alert_message_sync_failed"),
                    TranslateExtension.GetValue("alert_message_ok"));
            });
        }
    }
}
