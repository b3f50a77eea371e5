/*
 * Shows the mobile units list, with all data and behaviour supplied by the view model bound in the
 * constructor.
 */
using Evrelor.ViewModels.Interventions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListUnitesMobilesPage : ContentPage
    {
        public ListUnitesMobilesPage()
        {
            InitializeComponent();
            this.BindingContext = new ListUnitesMobilesViewModel();
        }
    }
}
