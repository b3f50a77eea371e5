/*
 * Shows the installed app version and opens the current account's base web address in the device's
 * launcher. InitAsync sets Version and creates OpenWebCommand, so neither has a value before
 * navigation initialises the view model.
 */
using System;
using System.Runtime.CompilerServices;
using TinyMVVM;
using Evrelor;
using Xamarin.Forms;
using Xamarin.Essentials;
using Evrelor.Constants;
using Evrelor.Helpers;

namespace Evrelor.ViewModels.About
{
    public class AboutViewModel : TinyViewModel
    {
        #region Property

        public string Version { get; set; }

        #endregion

        #region Command

        public System.Windows.Input.ICommand OpenWebCommand { get; set; }

        #endregion

        #region Methods

        public override void InitAsync(NavigationParameters parameters)
        {
            base.InitAsync(parameters);
            Version = AppInfo.VersionString;
            OpenWebCommand = new Command(OpenWeb);
        }

        /// <summary>
        /// A malformed address makes the Uri constructor throw, and only its stack trace is logged.
        /// When no app can open the address, nothing happens.
        /// </summary>
        async void OpenWeb(object sender)
        {
            try
            {
                Uri uri = new Uri(ApiURI.URL_BASE_ROOT(Settings.CurrentAccount));
                if (await Launcher.CanOpenAsync(uri))
                {
                    await Launcher.OpenAsync(uri);
                }
            }
            catch (Exception e)
            {
                StorageHelper.SaveLogToDevice("CRASH App:" + e.StackTrace);
            }
        }

        #endregion
    }
}
