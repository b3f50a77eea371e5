/*
 * Plots the view model's interventions as map pins and centers the map on the device's location.
 * Each time the page appears, it takes its binding context as the view model, rebuilds the pins,
 * starts the location move and calls OnOpenInterventionDetail with null. Tapping a pin passes
 * EditIntervention an Intervention that carries only the Id read back from the pin.
 */
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.ViewModels.Interventions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    using System.Threading.Tasks;

    using static Settings;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionMapViewPage : ContentPage
    {
        /// <summary>
        /// Reassigned from BindingContext on every appearance; it must be set before
        /// ShowInterventionInMap reads Interventions.
        /// </summary>
        private InterventionMapViewViewModel viewModel;

        /// <summary>
        /// public constructor
        /// </summary>
        public InterventionMapViewPage()
        {
            this.InitializeComponent();		
        }

        /// <summary>
        /// Override the page Appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            // The binding context must be an InterventionMapViewViewModel, or this cast throws.
            this.viewModel = (InterventionMapViewViewModel)this.BindingContext;
            this.ShowInterventionInMap();
            // Not awaited, so the next line runs while the permission check and position lookup
            // are still pending.
            this.moveToCurrentLocationAsync();
            this.viewModel.OnOpenInterventionDetail(null);
        }

        /// <summary>
        /// Plot intervention in map as pins
        /// </summary>
        private void ShowInterventionInMap()
        {
            // OnAppearing runs on every showing, so clearing first keeps pins from piling up.
            this.map.Pins.Clear();
            foreach (var intervention in this.viewModel.Interventions)
            {
                // Entries with no address or an empty legal title get no pin, since the address
                // supplies the position.
                if (intervention.Address == null || string.IsNullOrEmpty(intervention.LegalTitle))
                {
                    continue;
                }

                // ClassId keeps the Id as text so the tap handler can rebuild the Guid from the
                // sender pin.
                var PinTapped = new Pin()
                                    {
                                        Address = intervention.Address.FullAddress,
                                        Label = intervention.LegalTitle,
                                        Position = new Position(intervention.Address.Latitude, intervention.Address.Longitude),
                                        Type = PinType.Place,
                                        ClassId = intervention.Id.ToString()
                                    };

                PinTapped.Clicked += (s, e) =>
                    {
                        this.viewModel.EditIntervention(new Intervention() { Id = new System.Guid(((Pin)s).ClassId) },new TaskCompletionSource<bool>());
                    };
                this.map.Pins.Add(PinTapped);
            }
        }

        /// <summary>
        /// Move to current Location
        /// </summary>
        private async Task moveToCurrentLocationAsync()
        {
            // Without permission the map keeps its current region and does not show the user.
            if (await LocationHelper.CheckLocationPermission())
            {
                map.IsShowingUser = true;
                var currentPosition = await LocationHelper.GetCurrentPosition();
                
                // Centers on the device with a 1 km radius.
                this.map.MoveToRegion(MapSpan.FromCenterAndRadius(
                    new Position(currentPosition.Latitude, currentPosition.Longitude),
                    Distance.FromKilometers(1)));
            }
        }
    }
}
