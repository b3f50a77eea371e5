/*
 * Creates a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Expenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPage : ContentPage
    {
        public ExpenseDetailPage()
        {
            // Named XAML elements stay null until this call builds them.
            InitializeComponent();
        }
    }
}
