/*
 * Code-behind for a Xamarin.Forms page with compiled XAML; the constructor only builds the
 * markup-defined layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Messages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessagesPage : ContentPage
    {
        public MessagesPage()
        {
            InitializeComponent();
        }
    }
}
