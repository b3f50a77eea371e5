using Evrelor.ViewModels;
using Plugin.Geolocator;
using Syncfusion.XForms.MaskedEdit;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Addresses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddressDetailPage : ContentPage
    {
    }
}
