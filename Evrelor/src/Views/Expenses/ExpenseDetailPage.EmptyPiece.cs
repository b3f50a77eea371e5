using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Expenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpenseDetailPage : ContentPage
    {
    }
}
