/*
 * Adds two private string fields to NewInterventionPage, a partial ExtendContentPage whose XAML is
 * compiled at build time.
 */
using FFImageLoading.Forms;
using Evrelor.Controls;
using Evrelor.Models;
using Evrelor.Singleton;
using Evrelor.Views.InterventionLines;
using Evrelor.Views.Site;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using SignaturePad.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Evrelor.Views.Attachements;
using Rg.Plugins.Popup.Interfaces;
using Rg.Plugins.Popup.Models;
using Plugin.Messaging;
using Syncfusion.SfSchedule.XForms;
using Evrelor.Views.UserView;
using Evrelor.Views.UserConfig;
using Plugin.Geolocator;
using Evrelor.Functions;

namespace Evrelor.Views.Interventions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewInterventionPage : ExtendContentPage
	{
		/// <summary>
		/// Being a field of a partial class, this string is shared by every member of
		/// NewInterventionPage and holds null until some member assigns it.
		/// </summary>
		string fileFxName;

		/// <summary>
		/// Same rules as fileFxName: private to the page and null by default.
		/// </summary>
		string signatureFxName;
	}
}
