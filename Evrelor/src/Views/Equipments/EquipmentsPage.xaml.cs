/*
 * Backs a Xamarin.Forms content page whose layout is defined in its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentsPage : ContentPage
    {
        public EquipmentsPage()
        {
            // Builds the XAML-defined controls; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
