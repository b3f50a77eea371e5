/*
 * Shows one partner, with the given customer passed to the view model that supplies the page's
 * bindings.
 */
using Evrelor.Models;
using Evrelor.ViewModels.Partners;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Partners
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PartnerPage : ContentPage
    {
        public PartnerPage(Customer customer)
        {
            InitializeComponent();
            this.BindingContext = new PartnerViewModel(customer);
        }
    }
}
