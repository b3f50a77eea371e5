/*
 * Code-behind for a compiled XAML page whose constructor just loads the page's markup.
 */
using Evrelor.Controls;
using Evrelor.ViewModels;
using Evrelor.ViewModels.Equipments;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SearchEquipmentPage : ContentPage
    {
       
        public SearchEquipmentPage()
        {
            // Builds the controls declared in the paired XAML, so named elements stay null until
            // this runs.
            InitializeComponent () ;
        }

    }
}
