/*
 * Builds the equipment detail page from its compiled XAML, then attaches one
 * ButtonHideBehaviorComponent instance to the page.
 */
using Evrelor.Behaviours;
using Evrelor.ModelsDTO;
using TinyMVVM;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentDetailPage : ContentPage
    {
        public EquipmentDetailPage()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the page's XAML content already exists when
            // the behavior attaches.
            Behaviors.Add(new ButtonHideBehaviorComponent());
        }
    }
}
