/*
 * Guards an expense page against leaving with unsaved edits: the toolbar back action and the
 * hardware back button both show a localized yes/no warning and pop the page only on yes. The
 * constructor builds the item templates before it sets up the toolbar action.
 */
using Plugin.Geolocator;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Timers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Expenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewExpensePage : Xamarin.Forms.Controls.ExtendContentPage
    {
        public NewExpensePage()
        {
            InitializeComponent();
            // The lines' and the files' templates are built in code (NewExpensePage.ProductTemplate.cs and .MediaTemplate.cs).
            BindableLayout.SetItemTemplate(ProductsLayout, CreateProductTemplate());
            LoadDataTemplate();

            // Without the override flag, no custom action is set here, so the toolbar back arrow
            // does not ask for confirmation.
            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () =>
                {
                    if (await DisplayAlert(
                        "message_title_warning".GetValue(),
                        "confirm_leave_edit_without_save".GetValue(),
                        "yes".GetValue(), "no".GetValue()))
                    {
                        await Navigation.PopAsync();
                    }
                };
            }
        }

        // HARDWARE BACK BUTTON EVENT
        protected override bool OnBackButtonPressed()
        {
            // The override must return at once, so the dialog is queued on the main thread and
            // awaited there after true has already cancelled the default pop.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await DisplayAlert(
                    "message_title_warning".GetValue(),
                    "confirm_leave_edit_without_save".GetValue(),
                    "yes".GetValue(), "no".GetValue()))
                {
                    await Navigation.PopAsync();
                }
            });
            return true;
        }
    }
}
