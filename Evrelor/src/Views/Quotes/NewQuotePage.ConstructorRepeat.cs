/*
 * Gives this page a parameterless constructor that only builds its layout from the page's XAML,
 * which is compiled at build time.
 */
using Evrelor.DependencyInterfaces;
using Evrelor.Extensions;
using Evrelor.Helpers;
using Evrelor.Models;
using Evrelor.Resx;
using Evrelor.Services;
using Evrelor.ViewModels.Quotes;
using Plugin.Settings;
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Quotes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewQuotePage : ExtendContentPage
	{
		#region Constructors

		public NewQuotePage()
		{
		    // Creates the XAML-declared controls, so any code using named elements must run after
		    // this call.
		    InitializeComponent();
		}

		#endregion
	}
}
