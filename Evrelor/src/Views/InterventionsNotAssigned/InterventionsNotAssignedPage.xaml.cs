/*
 * Code-behind for a Xamarin.Forms content page whose layout is defined in its XAML, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.InterventionsNotAssigned
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionsNotAssignedPage : ContentPage
    {
        public InterventionsNotAssignedPage()
        {
            // Builds the XAML-defined elements, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
