/*
 * Constructs the interventions page from its markup.
 */
using Xamarin.Forms;

using Evrelor.ViewModels;

namespace Evrelor.Views.Interventions
{
    public partial class InterventionsPage : ContentPage
    {
        public InterventionsPage()
        {
            // Named controls from the markup stay null until this runs.
            InitializeComponent();
        }
    }
}
