/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Absences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbsenceRequestsPage : ContentPage
    {
        public AbsenceRequestsPage()
        {
            // Builds the XAML-declared controls, which are unavailable until this runs.
            InitializeComponent();
        }
    }
}
