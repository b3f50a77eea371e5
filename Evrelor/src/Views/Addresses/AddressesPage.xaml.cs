/*
 * Xamarin.Forms page code-behind whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressesPage : ContentPage
    {
        public AddressesPage()
        {
            // Builds the controls declared in XAML; named elements are null before this.
            InitializeComponent();
        }
    }
}
