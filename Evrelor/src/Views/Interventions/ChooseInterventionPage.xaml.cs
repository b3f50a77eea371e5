/*
 * Shows a list of interventions whose data comes from the view model set in the constructor.
 * Tapping a row opens a ReceptionInfoPage for that intervention, and once that push finishes every
 * row's IsSelected flag is cleared.
 */
using Evrelor.Models;
using Evrelor.Services.Transitions;
using Evrelor.ViewModels.Interventions;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseInterventionPage : ContentPage
    {
        public ChooseInterventionPage()
        {
            InitializeComponent();
            BindingContext = new ChooseInterventionViewModel();
        }

        /// <summary>
        /// The sender is expected to be the SfListView and every item in its DataSource an
        /// Intervention, because the reset loop casts each item directly.
        /// </summary>
        private async void InterventionDetailPageTap(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            // A missing event argument ends the handler before any navigation or selection reset.
            if (e == null) return;

            // Go to intervention detail
            await Navigation.PushAsync(new ReceptionInfoPage(e.ItemData as Intervention));
            
            // Unchecking the IsSelected property of all items
            foreach (Intervention item in (sender as SfListView).DataSource)
                item.IsSelected = false;
        }
    }
}
