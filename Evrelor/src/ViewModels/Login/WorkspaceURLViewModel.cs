/*
 * Asks the login service whether the typed workspace name exists and, on success, makes a login
 * page the app's root. Each change to WorkspaceName re-evaluates LoginCommand, which runs only
 * with a non-empty name. Login performs the check on a background task. It then returns to the
 * main thread to clear the busy state and loading dialog and to show either the next page or an
 * alert.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Evrelor.Constants;
using Evrelor.Helpers;
using Evrelor.IServices;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;

namespace Evrelor.ViewModels.Login
{
    public class WorkspaceURLViewModel : TinyViewModel
    {
        private readonly ILoginService loginService;
        private string workspaceName;
        public string WorkspaceName
        {
            get => workspaceName;
            set
            {
                // After storing the value, this asks the command to re-query its can-execute check
                // so the button follows the text; the cast and ?. make it a no-op while
                // LoginCommand is unset or not a Command.
                SetProperty(ref workspaceName, value);
                (LoginCommand as Command)?.ChangeCanExecute();
            }
        }
        private string domainName = ApiURI.APP_DOMAIN_WITH_DOT;
        public string DomainName
        {
            get => domainName;
            set => SetProperty(ref domainName, value);
        }


        //--------------------------Commands-----------------------
        public ICommand LoginCommand { get; set; }

        // ---------------------------- Constructor -----------------
        public WorkspaceURLViewModel(ILoginService loginService)
        {
            this.loginService = loginService;
            // A bound command decides the button's enabled state, so an empty name must disable it
            // here; the XAML's IsEnabled="False" alone is overridden by the binding.
            LoginCommand = new Command(Login, _ => !string.IsNullOrEmpty(WorkspaceName));
        }

        // ---------------------------: Actions ------------------
        private void Login(object sender)
        {
            // IsBusy blocks a second check while one is pending, and with no network the method
            // returns before the loading dialog is shown or IsBusy is set.
            if (IsBusy || !ConnectivityHelper.IsNetworkAvailable(true))
            {
                return;
            }
            UserDialogs.Instance.Loading(TranslateExtension.GetValue("alert_message_logging", null)).Show();
            IsBusy = true;
            // CheckDomain runs off the UI thread and reads WorkspaceName when the task starts.
            Task.Run(async () =>
            {
                HttpResponseMessage data = await loginService.CheckDomain(WorkspaceName);
                return data;
            }).ContinueWith((task) =>
            {
                // The continuation runs whether the task succeeded, faulted or was cancelled. UI
                // work is marshalled to the main thread, and the busy flag and dialog are cleared
                // first on every outcome.
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    UserDialogs.Instance.Loading().Hide();
                    // Result is read only after RanToCompletion, because reading it on a faulted
                    // task would throw.
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        if (task.Result.IsSuccessStatusCode)
                        {
                            // The name is stored on App, and the whole root page is then replaced,
                            // so the new navigation stack starting at LoginViewModel has no page
                            // to go back to.
                            App.WorkspaceName = WorkspaceName;
                            Application.Current.MainPage = new TinyMVVM.NavigationContainer(ViewModelResolver.ResolveViewModel<LoginViewModel>())
                            {
                                BarBackgroundColor = Xamarin.Forms.Color.FromHex("#3a66c5"),
                                BarTextColor = Xamarin.Forms.Color.White
                            };
                        }
                        else if (task.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                        {
                            // An HTTP 403 gets its own message; any other non-success status falls
                            // to the next branch.
                            CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_authentication_fail", null),
                                TranslateExtension.GetValue("mess_authentication_fail_acc_disable", null),
                                TranslateExtension.GetValue("alert_message_ok", null));
                        }
                        else
                        {
                            CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_authentication_fail", null),
                                TranslateExtension.GetValue("mess_authentication_fail_acc_not_exit", null),
                                TranslateExtension.GetValue("alert_message_ok", null));
                        }
                    }
                    else
                    {
                        // A faulted or cancelled check shows the same alert as a non-403 failure
                        // status.
                        CoreMethods.DisplayAlert(TranslateExtension.GetValue("alert_title_authentication_fail", null),
                            TranslateExtension.GetValue("mess_authentication_fail_acc_not_exit", null),
                            TranslateExtension.GetValue("alert_message_ok", null));
                    }
                });
            });
        }
    }
}
