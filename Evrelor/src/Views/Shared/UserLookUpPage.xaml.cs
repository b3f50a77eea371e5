/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserLookUpPage : ContentPage
    {
        public UserLookUpPage()
        {
            // Builds the XAML layout; named controls stay null until this runs.
            InitializeComponent();
        }
    }
}
