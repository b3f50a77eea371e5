/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Evrelor.Views.Shared
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MediaDetailPage : ContentPage
    {
        public MediaDetailPage()
        {
            // Builds the XAML-declared content; named elements are usable only after this call.
            InitializeComponent();
        }
    }
}
