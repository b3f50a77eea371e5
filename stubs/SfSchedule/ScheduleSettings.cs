// Stand-in for Syncfusion.SfSchedule.XForms' header styles and view settings (not served here): only
// the members Evrelor's XAML sets. They are kept as set; the text screen draws no ruler or fonts.
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    /// <summary>
    /// The look of the day names and dates above the days.
    /// </summary>
    public class ViewHeaderStyle : BindableObject
    {
        public Color DateTextColor { get; set; }

        public Color DayTextColor { get; set; }

        public double DateFontSize { get; set; }

        public double DayFontSize { get; set; }
    }

    /// <summary>
    /// The look of the month header.
    /// </summary>
    public class HeaderStyle : BindableObject
    {
        public FontAttributes FontAttributes { get; set; }

        public double FontSize { get; set; }
    }

    /// <summary>
    /// The format of the time ruler's labels in the work week view.
    /// </summary>
    public class WorkWeekLabelSettings : BindableObject
    {
        public string TimeFormat { get; set; }
    }

    /// <summary>
    /// The format of the time ruler's labels in the week view.
    /// </summary>
    public class WeekLabelSettings : BindableObject
    {
        public string TimeFormat { get; set; }
    }

    /// <summary>
    /// The working hours and the hours shown (0-24) in a view of days.
    /// </summary>
    public abstract class DaysViewSettings : BindableObject
    {
        public static readonly BindableProperty WorkStartHourProperty = BindableProperty.Create(nameof(WorkStartHour), typeof(double), typeof(DaysViewSettings), 9.0);

        public static readonly BindableProperty WorkEndHourProperty = BindableProperty.Create(nameof(WorkEndHour), typeof(double), typeof(DaysViewSettings), 18.0);

        public static readonly BindableProperty StartHourProperty = BindableProperty.Create(nameof(StartHour), typeof(double), typeof(DaysViewSettings), 0.0);

        public static readonly BindableProperty EndHourProperty = BindableProperty.Create(nameof(EndHour), typeof(double), typeof(DaysViewSettings), 24.0);

        public double WorkStartHour
        {
            get => (double)GetValue(WorkStartHourProperty);
            set => SetValue(WorkStartHourProperty, value);
        }

        public double WorkEndHour
        {
            get => (double)GetValue(WorkEndHourProperty);
            set => SetValue(WorkEndHourProperty, value);
        }

        public double StartHour
        {
            get => (double)GetValue(StartHourProperty);
            set => SetValue(StartHourProperty, value);
        }

        public double EndHour
        {
            get => (double)GetValue(EndHourProperty);
            set => SetValue(EndHourProperty, value);
        }
    }

    /// <summary>
    /// Settings of the work week view (Monday to Friday).
    /// </summary>
    public class WorkWeekViewSettings : DaysViewSettings
    {
        public WorkWeekLabelSettings WorkWeekLabelSettings { get; set; }
    }

    /// <summary>
    /// Settings of the week view (seven days).
    /// </summary>
    public class WeekViewSettings : DaysViewSettings
    {
        public WeekLabelSettings WeekLabelSettings { get; set; }
    }
}
