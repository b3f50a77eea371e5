using Acr.UserDialogs;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Services;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using TinyMvvm;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InterventionDetailPage : ContentPage {
	}
}
