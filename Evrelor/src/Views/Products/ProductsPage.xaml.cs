/*
 * Code-behind for a Xamarin.Forms page whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evrelor.ViewModels.Products;

namespace Evrelor.Views.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductsPage : ContentPage
    {
        public ProductsPage()
        {
            // Builds the XAML controls; named elements exist only after this call.
            InitializeComponent();
        }
	}
}
