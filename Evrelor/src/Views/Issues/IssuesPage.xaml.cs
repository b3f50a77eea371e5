/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssuesPage : ContentPage
    {
        public IssuesPage()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
