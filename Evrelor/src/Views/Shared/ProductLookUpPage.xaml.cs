/*
 * Code-behind for a Xamarin.Forms page whose shown constructor just builds the XAML-defined
 * layout.
 */
using Acr.UserDialogs;
using Newtonsoft.Json;
using Evrelor.Effects;
using Evrelor.Models;
using Evrelor.ViewModels.Shared;
using Rg.Plugins.Popup.Services;
using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Behaviors;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductLookUpPage : ContentPage
    {
        public ProductLookUpPage()
        {
            // Creates the controls declared in the XAML, so named elements are only usable after
            // this call.
            InitializeComponent();
        }
    }
}
