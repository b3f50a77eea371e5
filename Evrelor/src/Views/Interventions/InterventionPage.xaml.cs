/*
 * Loads the intervention page from its XAML and then sets the stroke of the customer signature
 * control.
 */
using Xamarin.Forms;

using Evrelor.ViewModels.Interventions;
using Xamarin.Forms.Maps;
using Plugin.Geolocator.Abstractions;
using Plugin.Settings;
using Acr.UserDialogs;
using Evrelor.Entities;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionPage : ContentPage
    {
        public InterventionPage()
        {
            // This must run first, because signatureCustomer is created by the XAML load and is
            // null before it.
            InitializeComponent();

            // Configure SignaturePad
            signatureCustomer.StrokeWidth = 6;
            signatureCustomer.StrokeColor = Color.FromHex("#fa9c1e");
        }
    }
}
