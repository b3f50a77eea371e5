/*
 * Builds the customer detail page from its compiled XAML, after passing false to the shell's
 * flyout-gesture setting.
 */
using Evrelor.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDetailPage : ContentPage
    {
        public CustomerDetailPage ()
        {
            AppShell.EnableFlyoutGesture(false);
            InitializeComponent ();
        }
    }
}
