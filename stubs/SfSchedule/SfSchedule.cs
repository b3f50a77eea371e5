// Stand-in for Syncfusion.SfSchedule.XForms' SfSchedule (not served here): only the members Evrelor
// calls. The schedule keeps its appointments (DataSource) and the dates it shows: the week of today
// when its page first appears, then the week before or after (Backward, Forward: a swipe on the
// device, `swipe` on the launcher's screen). Each change of the visible dates runs
// VisibleDatesChangedCommand; a tap on an appointment raises CellTapped. The text screen lists the
// visible dates with their appointments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    /// <summary>
    /// The span of days a schedule shows.
    /// </summary>
    public enum ScheduleView
    {
        /// <summary>Seven days from FirstDayOfWeek.</summary>
        WeekView,

        /// <summary>The working days (Monday to Friday) of that week.</summary>
        WorkWeekView,
    }

    /// <summary>
    /// A tap on the schedule; Appointment is the tapped appointment, null for an empty cell.
    /// </summary>
    public class CellTappedEventArgs : EventArgs
    {
        public CellTappedEventArgs(object appointment)
        {
            Appointment = appointment;
        }

        public object Appointment { get; }
    }

    /// <summary>
    /// The dates the schedule shows now, in order.
    /// </summary>
    public class VisibleDatesChangedEventArgs : EventArgs
    {
        public VisibleDatesChangedEventArgs(List<DateTime> visibleDates)
        {
            this.visibleDates = visibleDates;
        }

        public List<DateTime> visibleDates { get; }
    }

    /// <summary>
    /// The resources of the schedule's own texts (translations the app embeds).
    /// </summary>
    public static class ScheduleResourceManager
    {
        public static System.Resources.ResourceManager Manager { get; set; }
    }

    /// <summary>
    /// A calendar of days showing appointments.
    /// </summary>
    public class SfSchedule : View
    {
        public static readonly BindableProperty ScheduleViewProperty = BindableProperty.Create(nameof(ScheduleView), typeof(ScheduleView), typeof(SfSchedule), ScheduleView.WeekView);

        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfSchedule), null);

        public static readonly BindableProperty LocaleProperty = BindableProperty.Create(nameof(Locale), typeof(string), typeof(SfSchedule), null);

        public static readonly BindableProperty TimeIntervalProperty = BindableProperty.Create(nameof(TimeInterval), typeof(double), typeof(SfSchedule), 60.0);

        public static readonly BindableProperty VisibleDatesChangedCommandProperty = BindableProperty.Create(nameof(VisibleDatesChangedCommand), typeof(ICommand), typeof(SfSchedule), null);

        /// <summary>
        /// A day of the week shown, the first day of the week until its page appears.
        /// </summary>
        DateTime shownDate = DateTime.Today;

        Page page;
        bool shown;

        /// <summary>
        /// Raised when the user taps a cell or an appointment.
        /// </summary>
        public event EventHandler<CellTappedEventArgs> CellTapped;

        public ScheduleView ScheduleView
        {
            get => (ScheduleView)GetValue(ScheduleViewProperty);
            set => SetValue(ScheduleViewProperty, value);
        }

        /// <summary>
        /// The appointments (ScheduleAppointment); the schedule shows those of its visible dates.
        /// </summary>
        public IEnumerable DataSource
        {
            get => (IEnumerable)GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        /// <summary>
        /// The language of the day and month names ("fr", "en"); the current culture's when empty.
        /// </summary>
        public string Locale
        {
            get => (string)GetValue(LocaleProperty);
            set => SetValue(LocaleProperty, value);
        }

        /// <summary>
        /// Minutes between two lines of the time ruler.
        /// </summary>
        public double TimeInterval
        {
            get => (double)GetValue(TimeIntervalProperty);
            set => SetValue(TimeIntervalProperty, value);
        }

        /// <summary>
        /// Runs with a VisibleDatesChangedEventArgs each time the visible dates change.
        /// </summary>
        public ICommand VisibleDatesChangedCommand
        {
            get => (ICommand)GetValue(VisibleDatesChangedCommandProperty);
            set => SetValue(VisibleDatesChangedCommandProperty, value);
        }

        /// <summary>
        /// The first day of the week, 1 = Sunday to 7 = Saturday.
        /// </summary>
        public int FirstDayOfWeek { get; set; } = 1;

        public double ViewHeaderHeight { get; set; }

        /// <summary>
        /// Whether a swipe moves to the next or previous dates.
        /// </summary>
        public bool EnableNavigation { get; set; } = true;

        public bool ShowAppointmentsInline { get; set; }

        public bool AllowAppointmentDrag { get; set; }

        public ViewHeaderStyle ViewHeaderStyle { get; set; }

        public HeaderStyle HeaderStyle { get; set; }

        public WorkWeekViewSettings WorkWeekViewSettings { get; set; }

        public WeekViewSettings WeekViewSettings { get; set; }

        /// <summary>
        /// The days shown: the week of the shown date from FirstDayOfWeek, without Saturday and
        /// Sunday in the work week view.
        /// </summary>
        public List<DateTime> VisibleDates
        {
            get
            {
                var first = (DayOfWeek)((Math.Max(1, Math.Min(7, FirstDayOfWeek)) - 1) % 7);
                var start = shownDate.Date.AddDays(-(((int)shownDate.DayOfWeek - (int)first + 7) % 7));
                return Enumerable.Range(0, 7).Select(i => start.AddDays(i))
                    .Where(d => ScheduleView != ScheduleView.WorkWeekView || (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday))
                    .ToList();
            }
        }

        /// <summary>
        /// The appointments of DataSource that take place on the day, by start time.
        /// </summary>
        public List<ScheduleAppointment> AppointmentsOf(DateTime day)
        {
            var start = day.Date;
            var end = start.AddDays(1);
            return (DataSource?.OfType<ScheduleAppointment>() ?? Enumerable.Empty<ScheduleAppointment>())
                .Where(a => a.StartTime < end && (a.EndTime > start || (a.EndTime <= a.StartTime && a.StartTime >= start)))
                .OrderBy(a => a.StartTime)
                .ToList();
        }

        /// <summary>
        /// Shows the next dates (a swipe to the left).
        /// </summary>
        public void Forward()
        {
            Move(7);
        }

        /// <summary>
        /// Shows the previous dates (a swipe to the right).
        /// </summary>
        public void Backward()
        {
            Move(-7);
        }

        /// <summary>
        /// A tap on the appointment: raises CellTapped; false when nothing handles it.
        /// </summary>
        public bool SendCellTapped(ScheduleAppointment appointment)
        {
            var handler = CellTapped;
            handler?.Invoke(this, new CellTappedEventArgs(appointment));
            return handler != null;
        }

        void Move(int days)
        {
            shownDate = shownDate.AddDays(days);
            SendVisibleDatesChanged();
        }

        void SendVisibleDatesChanged()
        {
            var args = new VisibleDatesChangedEventArgs(VisibleDates);
            var command = VisibleDatesChangedCommand;
            if (command != null && command.CanExecute(args))
            {
                command.Execute(args);
            }
        }

        /// <summary>
        /// The first time its page appears, the schedule shows the week of today.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (page != null)
            {
                page.Appearing -= OnPageAppearing;
            }
            page = null;
            for (Element e = Parent; e != null && page == null; e = e.Parent)
            {
                page = e as Page;
            }
            if (page != null)
            {
                page.Appearing += OnPageAppearing;
            }
        }

        void OnPageAppearing(object sender, EventArgs e)
        {
            if (!shown)
            {
                shown = true;
                shownDate = DateTime.Today;
                SendVisibleDatesChanged();
            }
        }
    }
}
