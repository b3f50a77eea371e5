/*
 * A Xamarin.Forms page whose content is defined in XAML markup.
 */
using Xamarin.Forms;

namespace Evrelor.Views.Gammes
{
    public partial class GammePage : ContentPage
    {
        public GammePage()
        {
            // Builds the page's controls from its XAML before use.
            InitializeComponent();
        }
    }
}
