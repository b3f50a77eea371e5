/*
 * Code-behind for a XAML page, compiled at build time, adding no logic of its own.
 */
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentLookUpPage
    {
        public EquipmentLookUpPage()
        {
            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
