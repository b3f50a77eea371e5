/*
 * Asks the user to confirm before leaving the page with unsaved edits, both from the overridden
 * navigation-bar back button and from the hardware back button; the page is popped only after
 * "yes".
 */
using Newtonsoft.Json;
using Evrelor.Models;
using Plugin.Messaging;
using Rg.Plugins.Popup.Services;
using System;
using System.Net.Http;
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCustomerPage : ExtendContentPage
    {
        public NewCustomerPage()
        {
            InitializeComponent();

           

            // The flag is read once here, so enabling the override after construction has no
            // effect.
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    // DisplayAlert returns true only for the accept ("yes") button.
                    if (await DisplayAlert(TranslateExtension.GetValue("message_title_warning"), TranslateExtension.GetValue("confirm_leave_edit_without_save"), TranslateExtension.GetValue("yes"), TranslateExtension.GetValue("no")))
                    {
                        await Navigation.PopAsync();
                    }
                };
            }
        }


        protected override bool OnBackButtonPressed()
        {
            // The override must return synchronously, so the dialog is queued rather than awaited.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(TranslateExtension.GetValue("message_title_warning"), TranslateExtension.GetValue("confirm_leave_edit_without_save"), TranslateExtension.GetValue("yes"), TranslateExtension.GetValue("no")))
                {
                    await Navigation.PopAsync();
                }
            });


            // True cancels the default back navigation.
            return true;
        }
    }
}
