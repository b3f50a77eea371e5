/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
namespace Evrelor.Views.Customers
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomersPage : ContentPage
    {
        public CustomersPage()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
