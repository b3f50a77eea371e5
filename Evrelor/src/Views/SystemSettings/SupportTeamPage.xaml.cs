/*
 * Copies the text of a tapped support-team list entry to the clipboard, then shows a short toast
 * confirming it; a toast failure is written to the device log instead of being raised.
 */
using System;
using Acr.UserDialogs;
using Evrelor.ViewModels.SystemSettings;
using Evrelor.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.SystemSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SupportTeamPage : ContentPage
    {
        public SupportTeamPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Set Clipboard Value and throw Toast
        /// </summary>
        private async void ListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The cast requires every tapped item to be an AppDBApiInfomation, and the copy
            // finishes before the toast appears.
            await Clipboard.SetTextAsync(((SupportTeamViewModel.AppDBApiInfomation)e.Item).info);
            try
            {
                UserDialogs.Instance.Toast(new ToastConfig("Value copied!"));
            }
            catch(Exception ex)
            {
                // Only the stack trace is saved, with a page prefix, so the handler still returns
                // normally.
                StorageHelper.SaveLogToDevice("CRASH SupportTeamPage:" + ex.StackTrace);
            }
        } 
    }
}
