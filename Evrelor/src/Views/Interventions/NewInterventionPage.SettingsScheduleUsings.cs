using System.Runtime.CompilerServices;
using Evrelor.Data;
using Plugin.Settings;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Evrelor.Views.Interventions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewInterventionPage : Xamarin.Forms.Controls.ExtendContentPage
    {
    }
}
