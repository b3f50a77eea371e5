using Evrelor.ViewModels.Customers;
using Evrelor.ViewModels.Equipments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Customers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerDetailPage : ContentPage
    {
    }
}
