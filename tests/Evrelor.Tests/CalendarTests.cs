/*
 * Checks the calendar page: the weekly Monday-to-Friday view, swiping between weeks, opening
 * items, the sync button, and which hours a done or unplanned intervention shows. Day turns an
 * offset from this week's Monday into a yyyy-MM-dd string, so expectations follow the current
 * date. DayOf finds the day heading a given line sits under. OpenCalendar signs in and goes
 * through the menu. Some tests first change server data through the set-data endpoint with manager
 * credentials.
 */
using System;
using System.Globalization;
using System.Linq;
using Xunit;

namespace Evrelor.Tests
{
    public class CalendarTests
    {
        /// <summary>
        /// The date N days from this week's Monday, as the demo's "{w+N}" dates: the calendar's
        /// rows of the demo are in next week (8 to 11) and the week after (15, 16).
        /// </summary>
        static string Day(int days)
        {
            // DayOfWeek counts Sunday as 0, so (d + 6) % 7 is the number of days since Monday.
            // Monday gives (1 + 6) % 7 = 0, Wednesday gives 2 and Sunday gives 6. On Wednesday
            // 2025-01-15 this goes back 2 days to Monday 2025-01-13.
            var monday = DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));
            // The invariant culture keeps the digits and separators independent of the machine's
            // locale. For example, Day(8) from Monday 2025-01-13 gives "2025-01-21", next week's
            // Tuesday.
            return monday.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        static void OpenCalendar(AppHost app, ServerHost server, string user = "tech1", string password = "secret1")
        {
            LoginTests.SignIn(app, server, user, password);
            app.WaitFor("[InterventionsPage]");
            app.Do("up", "tap Calendar");
            app.WaitFor("[CalendarPage]");
        }

        /// <summary>
        /// The day heading the screen shows the line with the text under, e.g. "Tue 2025-01-14".
        /// </summary>
        static string DayOf(string screen, string text)
        {
            // The screen is split into lines so that the heading can be searched for above the
            // matching line.
            var lines = screen.Split('\n');
            // Only the first line containing the text is used. The assert fails with the whole
            // screen in its message if no line contains it.
            var index = Array.FindIndex(lines, l => l.Contains(text));
            Assert.True(index >= 0, "'" + text + "' is not on:\n" + screen);
            // Of the lines above the match, this takes the last that is entirely "word date", such
            // as "Tue 2025-01-14". That is the nearest heading. Last throws if there is no heading
            // above the line.
            return lines.Take(index).Last(l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\S+ \d{4}-\d\d-\d\d$"));
        }

        [Fact]
        public void TheCalendarShowsTheWeeksInterventionsAndUniversalRecordsWithTheirTimes()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCalendar(app, server);
                // It opens on this week, Monday to Friday.
                Assert.Contains("\nMon " + Day(0) + "\n", app.Screen);
                Assert.Contains("\nFri " + Day(4) + "\n", app.Screen);
                // Saturday's date is absent, which confirms the view stops on Friday.
                Assert.DoesNotContain(Day(5), app.Screen);

                // A left swipe moves to next week. Its rows load later, so the test waits for one
                // of them before reading the screen.
                app.Do("swipe left");
                app.WaitFor("N° 523");
                var screen = app.Screen;
                // The bg= suffix is the appointment's background colour, and the day is checked
                // through the heading above the row.
                Assert.Equal("Tue " + Day(8), DayOf(screen, "appointment: 09:00-11:00 | N° 523 - Boulangerie Dupont bg=#2E86C1"));
                Assert.Equal("Wed " + Day(9), DayOf(screen, "appointment: 10:00-11:30 | Trafic GH-789-JK - contrôle technique - V-3 bg=Violet"));
                Assert.Equal("Thu " + Day(10), DayOf(screen, "appointment: 14:00-16:30 | N° 524 - Mairie de Vincennes bg=#27AE60"));
                // Each intervention in its category's colour; other users' items are not there.
                Assert.DoesNotContain("Kangoo", screen);
            }
        }

        [Fact]
        public void MovingToTheNextWeekShowsItsItems()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCalendar(app, server);
                app.Do("swipe left");
                app.WaitFor("N° 523");
                // A second left swipe reaches the week after next, whose items fall on days 15 and
                // 16 from this Monday.
                app.Do("swipe left");
                app.WaitFor("N° 525");
                var screen = app.Screen;
                Assert.Equal("Tue " + Day(15), DayOf(screen, "appointment: 08:00-10:00 | N° 525 - Garage Leroy"));
                Assert.Equal("Wed " + Day(16), DayOf(screen, "appointment: 11:00-12:00 | Démonstration thermostat - VC-2"));
                // Items from next week are gone, so the view replaces its rows rather than adding
                // to them.
                Assert.DoesNotContain("N° 523", screen);
                Assert.DoesNotContain("Trafic", screen);

                // And back.
                app.Do("swipe right");
                // Swiping right reloads next week, and the later week's item disappears again.
                app.WaitFor("N° 523");
                Assert.DoesNotContain("N° 525", app.Screen);
            }
        }

        [Fact]
        public void TappingAnInterventionOrAUniversalRecordOpensItsPage()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCalendar(app, server);
                app.Do("swipe left");
                app.WaitFor("N° 524");
                // Tapping an intervention row opens its detail page, which shows the title and the
                // site's address.
                app.Do("tap N° 524");
                app.WaitFor("[InterventionDetailPage]");
                Assert.Contains("N° 524 - Révision climatisation", app.Screen);
                Assert.Contains("53 bis rue de Fontenay", app.Screen);

                app.Do("back");
                // Tapping a universal record opens UniversalPage instead, showing its user and its
                // start and end times.
                app.Do("tap Trafic GH-789-JK");
                app.WaitFor("[UniversalPage]");
                var screen = app.Screen;
                Assert.Contains("Trafic GH-789-JK - contrôle technique - V-3 [UniversalPage]", screen);
                Assert.Contains("Thomas Martin", screen);
                Assert.Contains("10:00", screen);
                Assert.Contains("11:30", screen);
                // Read only: nothing to type or pick.
                Assert.DoesNotContain("entry", screen);
                // Neither entry nor picker appears anywhere on the rendered page.
                Assert.DoesNotContain("picker", screen);
            }
        }

        [Fact]
        public void TheSyncButtonShowsAChangeMadeOnTheServer()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                OpenCalendar(app, server);
                app.Do("swipe left");
                app.WaitFor("14:00-16:30 | N° 524");

                // The office moves 524 to the next day, later.
                server.Post("/demo/api/set-data?login=manager&password=secret3&method=2",
                    "{\"interventions\":[{\"ServerId\":24,\"PlanningDateStart\":\"" + Day(11) + "\",\"PlanningDateEnd\":\"" + Day(11) + "\",\"PlanningHourStart\":\"15:00\",\"PlanningHourEnd\":\"17:30\"}]}");
                // Tapping the sync icon fetches the server's change without leaving the calendar.
                app.Do("tap ic_sync_white.png");
                app.WaitFor("15:00-17:30 | N° 524");
                // Day(11) is next week's Friday, so the intervention moved to the new day heading.
                Assert.Equal("Fri " + Day(11), DayOf(app.Screen, "N° 524"));
                // The old hours are gone, so the item was updated rather than shown twice.
                Assert.DoesNotContain("14:00-16:30", app.Screen);
            }
        }

        [Fact]
        public void ADoneInterventionShowsItsDoneHoursAndOneWithoutHoursTheUsersWorkingHours()
        {
            using (var server = new ServerHost())
            using (var app = new AppHost())
            {
                // tech2 works from 7 to 16 (its START_WORKING_HOUR and END_WORKING_HOUR); with no category, the default colour.
                server.Post("/demo/api/set-data?login=manager&password=secret3&method=2",
                    "{\"interventions\":["
                    + "{\"Nom\":\"Fait\",\"FkClientServerId\":1,\"FkUserServerId\":12,\"IsDone\":1,\"PlanningDateStart\":\"" + Day(8) + "\",\"PlanningDateEnd\":\"" + Day(8) + "\",\"PlanningHourStart\":\"08:00\",\"PlanningHourEnd\":\"09:00\",\"DoneDateStart\":\"" + Day(9) + "\",\"DoneDateEnd\":\"" + Day(9) + "\",\"DoneHourStart\":\"08:15\",\"DoneHourEnd\":\"09:40\"},"
                    + "{\"Nom\":\"Sans heure\",\"FkClientServerId\":4,\"FkUserServerId\":12,\"PlanningDateStart\":\"" + Day(10) + "\",\"PlanningDateEnd\":\"" + Day(10) + "\"}]}");
                // The posted interventions belong to this second technician, so the test signs in
                // as that user.
                OpenCalendar(app, server, "tech2", "secret2");
                app.Do("swipe left");
                app.WaitFor("Garage Leroy");
                var screen = app.Screen;
                // The done intervention sits on its done date with its done hours, and the number
                // 526 is the one the server gave it. Without a category it uses this colour.
                Assert.Equal("Wed " + Day(9), DayOf(screen, "appointment: 08:15-09:40 | N° 526 - Boulangerie Dupont bg=#72A8C3"));
                // The intervention that has no hours spans the user's working hours, 07:00 to
                // 16:00.
                Assert.Equal("Thu " + Day(10), DayOf(screen, "appointment: 07:00-16:00 | N° 527 - Garage Leroy"));
                // The done intervention's planned hours are never shown.
                Assert.DoesNotContain("08:00-09:00", screen);
            }
        }
    }
}
