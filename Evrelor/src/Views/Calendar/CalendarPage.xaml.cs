/*
 * Builds the calendar page from its XAML, points the Syncfusion schedule's localized text at a
 * resource set in this assembly, then applies the stored schedule view.
 */
using System.Reflection;
using Syncfusion.SfSchedule.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evrelor.Views.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CalendarPage : ContentPage
    {

        public CalendarPage()
        {
            InitializeComponent();
            ScheduleResourceManager.Manager = new System.Resources.ResourceManager("Evrelor.AppResources.Localization.Syncfusion.SfSchedule.Forms", GetType().GetTypeInfo().Assembly);
           
            // Needs to follow InitializeComponent, which creates calendarView.
            calendarView.ScheduleView = AppSettings.scheduleView;
        }

    }
}
