/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using TinyMvvm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddReplyPage : ContentPage
	{
		public AddReplyPage()
		{
			// Builds the controls declared in XAML before anything uses them.
			InitializeComponent();
		}
	}
}
