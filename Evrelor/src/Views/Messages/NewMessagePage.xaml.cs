/*
 * Code-behind for a XAML page compiled at build time, adding no logic beyond setup.
 */
using TinyMVVM;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Messages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewMessagePage : ContentPage
    {
        public NewMessagePage()
		{
			// Builds the controls declared in the XAML; named elements are unset until this runs.
			InitializeComponent();
		}
    }
}
