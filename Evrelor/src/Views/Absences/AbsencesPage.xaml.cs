/*
 * Code-behind for a compiled XAML page derived from NewContentPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Absences
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AbsencesPage : NewContentPage
    {
        public AbsencesPage()
        {
            // Builds the controls declared in the page's XAML.
            InitializeComponent();
        }
    }
}
