/*
 * Constructs the product page and builds its markup-defined layout.
 */
using Evrelor.Models;
using Xamarin.Forms;

namespace Evrelor.Views.Quotes {
    public partial class AddProductPage : ContentPage {
        public AddProductPage() {
            // Named controls from markup stay null until this call.
            InitializeComponent();
        }
    }
}
