using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Absences
{
    /// <summary>
    /// The page of NewAbsenceRequestViewModel: a new or modified absence request.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewAbsenceRequestPage : ContentPage
    {
        public NewAbsenceRequestPage()
        {
            InitializeComponent();
        }
    }
}
