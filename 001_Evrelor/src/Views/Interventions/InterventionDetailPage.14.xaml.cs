using Evrelor;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evrelor.Views.Formulaires;
using Plugin.Media.Abstractions;
using Evrelor.ViewModels.Interventions;
using Evrelor.Helpers;
using Syncfusion.SfSchedule.XForms;
using Evrelor.Services;
using Syncfusion.SfListView.XForms;
using FFImageLoading.Forms;
using Evrelor.ViewModels.Settings;
using Rg.Plugins.Popup.Services;

namespace Evrelor.Views.Interventions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InterventionDetailPage : ContentPage
	{
		/// <summary>
		/// Code-behind only loads the XAML; the toolbar's Edit_Clicked handler and the
		/// HasDataConverter resource must exist elsewhere, or loading fails.
		/// </summary>
		public InterventionDetailPage()
		{
			InitializeComponent();
		}
	}
}
