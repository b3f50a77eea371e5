using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Invoices
{
    /// <summary>
    /// Page used to display and search invoices
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InvoicesPage : ContentPage
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public InvoicesPage()
        {
            // Builds the compiled XAML, including the "this" name that row pickers reference.
            InitializeComponent();
        }
    }
}
