using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InterventionHistoryPage : ContentPage
    {
        /// <summary>
        /// Sets no BindingContext: InterventionHistoryViewModel is given to the page when it is
        /// pushed.
        /// </summary>
        public InterventionHistoryPage()
        {
            InitializeComponent();
        }
    }
}
