/*
 * Builds the page from its compiled XAML markup when created without arguments.
 */
using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : ExtendContentPage
    {
        public NewInterventionPage()
        {
            // Loads the XAML; fields for named elements stay null until this call returns.
            InitializeComponent();
        }
    }
}
