/*
 * Code-behind for a Xamarin.Forms page whose controls come from its XAML, compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Evrelor.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientLookUpPage : ContentPage
    {
        public ClientLookUpPage()
        {
            // Builds the XAML-defined controls, so it must run before anything uses them.
            InitializeComponent();
        }
    }
}
