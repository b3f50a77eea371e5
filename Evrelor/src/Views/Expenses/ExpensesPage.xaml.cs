/*
 * Code-behind for a Xamarin.Forms content page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Expenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpensesPage : ContentPage
    {
        public ExpensesPage()
        {
            // Builds the XAML-declared controls, so it must run before any named element is used.
            InitializeComponent();
        }
    }
}
