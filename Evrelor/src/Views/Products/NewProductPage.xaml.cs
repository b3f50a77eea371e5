/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its compiled XAML layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TinyMvvm;
using Acr.UserDialogs;

namespace Evrelor.Views.Products
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewProductPage : ContentPage
    {
        public NewProductPage()
        {
            // Builds the XAML-declared controls; named element fields stay null until this runs.
            InitializeComponent();
        }


    }
}
