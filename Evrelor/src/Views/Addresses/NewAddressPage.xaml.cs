/*
 * Guards leaving an unsaved address edit: the hardware back button and, when enabled, the custom
 * back action both ask for confirmation and pop the page only on a yes answer.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;

namespace Evrelor.Views.Addresses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAddressPage : ExtendContentPage
    {
        public NewAddressPage()
        {
            InitializeComponent();

            // The custom action is assigned only if this flag is true when the constructor runs.
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    if (await DisplayAlert("message_title_warning".GetValue(),
                                           "confirm_leave_edit_without_save".GetValue(),
                                           "yes".GetValue(), "no".GetValue()))
                    {
                        await Navigation.PopAsync();
                    }
                };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Queues the dialog on the main thread so this handler can return at once without
            // awaiting the user's answer.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert("message_title_warning".GetValue(),
                                       "confirm_leave_edit_without_save".GetValue(),
                                       "yes".GetValue(), "no".GetValue()))
                {
                    await Navigation.PopAsync();
                }
            });

            // Returning true cancels the default back navigation; the page is popped later only
            // after the user confirms.
            return true;
        }
    }
}
