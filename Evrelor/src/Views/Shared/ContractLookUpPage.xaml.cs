/*
 * Code-behind for a Xamarin.Forms page whose content comes entirely from its build-time-compiled
 * XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContractLookUpPage : ContentPage
    {
        public ContractLookUpPage()
        {
            InitializeComponent();
        }
    }
}
