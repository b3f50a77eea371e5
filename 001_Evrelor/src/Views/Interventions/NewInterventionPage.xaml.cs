using Xamarin.Forms;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : ExtendContentPage
    {
        /// <summary>
        /// Bindings and named sections come from the compiled XAML; no view model is set here.
        /// </summary>
        public NewInterventionPage()
        {
            // Must run first; named elements like ScrollV and SaveButtonV are null until it
            // returns.
            InitializeComponent();
        }
    }
}
