using Evrelor.Helpers;
using Evrelor.Mvvm;
using Evrelor.Resources;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XamStorage;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionGroupPage : ContentPage
    {
    }
}
