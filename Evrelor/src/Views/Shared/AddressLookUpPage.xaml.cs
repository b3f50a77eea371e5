/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressLookUpPage : ContentPage
    {
        public AddressLookUpPage()
        {
            // Builds the XAML-defined controls, which are unavailable before this call.
            InitializeComponent();
        }

    }
}
