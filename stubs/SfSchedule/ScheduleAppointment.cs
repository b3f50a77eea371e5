// Stand-in for Syncfusion.SfSchedule.XForms' ScheduleAppointment and ScheduleAppointmentCollection
// (not served here): only the members Evrelor calls.
using System;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfSchedule.XForms
{
    /// <summary>
    /// One entry of the schedule: its time span, text, colour and the caller's notes.
    /// </summary>
    public class ScheduleAppointment
    {
        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string Subject { get; set; }

        public Color Color { get; set; }

        public string Notes { get; set; }
    }

    /// <summary>
    /// The appointments given to a schedule's DataSource.
    /// </summary>
    public class ScheduleAppointmentCollection : ObservableCollection<ScheduleAppointment>
    {
    }
}
