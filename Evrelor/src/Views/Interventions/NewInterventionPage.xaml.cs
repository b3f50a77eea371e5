using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Extensions;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : ExtendContentPage
    {
        /// <summary>
        /// Bindings and named sections come from the compiled XAML; no view model is set here.
        /// Leaving the form (back, or the toolbar's arrow) asks first.
        /// </summary>
        public NewInterventionPage()
        {
            // The Cerfa item templates the XAML names must be there before it loads.
            AddCerfaTemplates();
            // Must run first; named elements like ScrollV and SaveButtonV are null until it
            // returns.
            InitializeComponent();
            WireSections();

            if (EnableBackButtonOverride)
            {
                // Runs for the toolbar's arrow; a "no" answer leaves the page open.
                CustomBackButtonAction = async () =>
                {
                    if (await ConfirmLeave())
                    {
                        await Navigation.PopAsync();
                    }
                };
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // The back key's callback must return at once, so the question is asked on the UI
            // thread afterwards; true keeps the page until the answer is yes.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (await ConfirmLeave())
                {
                    await Navigation.PopAsync();
                }
            });
            return true;
        }

        System.Threading.Tasks.Task<bool> ConfirmLeave()
        {
            return DisplayAlert("message_title_warning".GetValue(), "confirm_leave_edit_without_save".GetValue(), "yes".GetValue(), "no".GetValue());
        }
    }
}
