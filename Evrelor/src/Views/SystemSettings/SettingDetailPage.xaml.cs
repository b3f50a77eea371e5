/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.SystemSettings
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingDetailPage : ContentPage
    {
        public SettingDetailPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
