using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Issues
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IssueDetailPage : ContentPage
    {
    }
}
