using Evrelor.BO;
using Plugin.LocalNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evrelor.Handler;
using Plugin.Settings;
using Acr.UserDialogs;
using Evrelor.ModeleMetier;
using Evrelor.Languages;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionHistoryPage : ContentPage
    {
        /// <summary>
        /// Sets no BindingContext; the page's bindings show nothing until one is assigned.
        /// </summary>
        public InterventionHistoryPage()
        {
            InitializeComponent();
        }
    }
}
