/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SearchInterventionPage : ContentPage
	{
		public SearchInterventionPage ()
		{
			// Creates the controls declared in the page's XAML; without this call the page stays
			// empty.
			this.InitializeComponent ();
		}
	}
}
