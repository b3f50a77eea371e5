/*
 * Code-behind for an interventions page that creates its own page model and hands it the page's
 * schedule, picker and navigation, then starts the model in month view. Each time the page
 * appears, the model refreshes the calendar and the page shows its switch only when the
 * "commercialDevis" setting is false.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Evrelor.CustomRenderers;
using Evrelor.Models;
using Syncfusion.SfSchedule.XForms;
using Syncfusion.SfSchedule.XForms.Internals;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionsPage : ContentPage
    {
        public InterventionsPage()
        {
            InitializeComponent();
            this.BindingContext = new Models.ViewModels.Interventions.InterventionsPageModel();
            // The cast cannot be null here because the binding context was set to this type on the
            // line above.
            var viewModel = this.BindingContext as Models.ViewModels.Interventions.InterventionsPageModel;
            viewModel.Navigation = this.Navigation;
            viewModel.Init(this.Schedule, this.picker, this);
            viewModel.SetMonthView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var viewModel = this.BindingContext as Models.ViewModels.Interventions.InterventionsPageModel;
            // The direct cast throws if the stored setting is not a boolean.
            bool isQuote =  (bool)App.Settings["commercialDevis"];

            viewModel.UpdateCalendrierView(null);

            this.myswitch.IsVisible = !isQuote;
            // The switch state is restored from the model's _toggled flag on every appearance,
            // whether or not the switch is visible.
            this.myswitch.IsToggled = viewModel._toggled;
            this.monthselectorscribbler.FontSize = 10;
        }
    }
}
