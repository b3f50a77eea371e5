/*
 * Xamarin.Forms page whose content comes entirely from its paired XAML markup.
 */
using Evrelor.ViewModels;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Evrelor.Views.Shared
{
    public partial class GroupLookUpPage : ContentPage
    {
        public GroupLookUpPage()
        {
            // Builds the XAML-declared controls; without this call the page stays blank.
            InitializeComponent();
        }
    }
}
