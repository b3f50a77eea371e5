using Evrelor.Services.Startup.Description;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using Evrelor.Services.Interventions;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionGroupPage : ContentPage
    {
        /// <summary>
        /// Page for a group of jobs. Its row template and tap commands live in the XAML, not here.
        /// </summary>
        public InterventionGroupPage()
        {
            // Builds the XAML-declared page. Row bindings only resolve once a binding context is
            // assigned.
            InitializeComponent();
        }
    }
}
