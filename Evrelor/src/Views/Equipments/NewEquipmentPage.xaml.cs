/*
 * Asks the user to confirm leaving before popping this page off the navigation stack; the same
 * yes/no prompt backs both the custom back action and the hardware back button, and the page is
 * left only on "yes".
 */
using Evrelor.ViewModels.Equipments;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;
namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewEquipmentPage : Xamarin.Forms.Controls.ExtendContentPage
    {
        public NewEquipmentPage()
        {
            InitializeComponent();

            // The custom back action is set only when this flag is true at construction.
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    var answer = await DisplayAlert("message_title_warning".GetValue(), "confirm_leave_edit_without_save".GetValue(), "yes".GetValue(), "no".GetValue());

                    if (answer)
                    {
                        await Navigation.PopAsync();
                    }
                };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // OnBackButtonPressed must return synchronously, so the awaited dialog is queued on
            // the main thread rather than awaited here.
            Device.BeginInvokeOnMainThread(async () =>
            {
                var answer = await DisplayAlert("message_title_warning".GetValue(), "confirm_leave_edit_without_save".GetValue(), "yes".GetValue(), "no".GetValue());

                if (answer)
                {
                    await Navigation.PopAsync();
                }
            });

            // Returning true marks the press as handled, so the page stays unless PopAsync above
            // runs.
            return true;
        }
    }
}
