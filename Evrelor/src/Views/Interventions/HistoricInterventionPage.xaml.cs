/*
 * Opens the detail page of a tapped past intervention, unless the device is offline and the
 * intervention still waits for synchronisation, in which case only a warning is shown. A loading
 * popup is shown while the detail page is created and pushed, then removed.
 */
using Evrelor.Models;
using Evrelor.Resources;
using Evrelor.Services.Tools;
using Evrelor.ViewModels.Interventions;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.ListView.XForms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HistoricInterventionPage : ContentPage
    {
        public HistoricInterventionPage()
        {
            InitializeComponent();
            BindingContext = new HistoricInterventionViewModel();
        }

        async void InterventionDetailPageTap(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            if (e == null)
                return;

            var intervention = e.ItemData as Intervention;

            // Both conditions must hold to block the tap: offline with need_synchronisation 0, or
            // online with 1, still opens the details.
            if (!CrossConnectivity.Current.IsConnected && intervention.need_synchronisation == 1)
            {
                await App.Current.MainPage.DisplayAlert(AppResources.warning, AppResources.warn_interventions_not_synch_yet, AppResources.close);
                return;
            }

            var popupLoadingView = new Evrelor.Popups.LoadingPopup(AppResources.loading_details_intervention);

            // The popup is pushed first so it stays up while InterventionDetailPage is built, and
            // is removed only after PushAsync completes.
            await Navigation.PushPopupAsync(popupLoadingView);
            await Navigation.PushAsync(new InterventionDetailPage(intervention));
            await Navigation.RemovePopupPageAsync(popupLoadingView);
        }
    }
}
