/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Evrelor.Views.Universal
{
    public partial class UniversalPage : ContentPage
    {
        /// <summary>
        /// Builds the controls declared in the page's XAML markup.
        /// </summary>
        public UniversalPage() => InitializeComponent();
    }
}
