/*
 * Creates a Xamarin.Forms page whose whole content comes from its XAML, compiled at build time.
 */
using Newtonsoft.Json.Serialization;
using Evrelor.ViewModels;
using Evrelor.ViewModels.Addresses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddressDetailPage : ContentPage
	{	
		public AddressDetailPage()
		{
			// Builds the controls declared in XAML; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
