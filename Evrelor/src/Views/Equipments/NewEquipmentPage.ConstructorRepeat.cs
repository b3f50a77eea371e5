/*
 * Parameterless constructor loads the page's compiled XAML layout.
 */
using Plugin.LocalNotification;
using TinyMVVM;
using Xamarin.Forms.Controls;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Equipments
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewEquipmentPage : ExtendContentPage
    {
        public NewEquipmentPage()
        {
            // Named XAML elements stay null until this call runs.
            InitializeComponent();
        }
    }
}
