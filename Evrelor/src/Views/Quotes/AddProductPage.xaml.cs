/*
 * Code-behind for a Xamarin.Forms page whose layout comes from build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Quotes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddProductPage : ContentPage
	{
		public AddProductPage ()
		{
			InitializeComponent ();
		}
	}
}
