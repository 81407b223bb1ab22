/*
 * Opens each report from the report list as a given user and checks the figures the app computes
 * from the test server's seeded data. OpenReport logs in fresh, records the descriptions the list
 * offers in the static listed field, selects the named report and waits for its page. Rows then
 * reads the RadDataGrid rows on the main thread. Expected amounts are built with ToString, so
 * decimal separators follow the current culture, and grids are polled because changing a picker or
 * date reloads them in the background.
 */
using System;
using System.Linq;
using System.Reflection;
using Telerik.XamarinForms.DataGrid;
using TelreTo.Views;
using Xamarin.Forms;
using Xunit;
using static TelreTo.Tests.TestPhone;

namespace TelreTo.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Items are read through reflection on a Description property, so any row type with that
        /// string property works.
        /// </summary>
        static string[] Reports(ReportListPage page) =>
            Get(() => page.FindByName<ListView>("ListView").ItemsSource.Cast<object>().Select(Description).ToArray());

        static string Description(object item) => (string)item.GetType().GetProperty("Description").GetValue(item);

        static string[] listed;

        static T OpenReport<T>(string email, string password, string report) where T : ContentPage
        {
            Tap(Named<Image>(LoginAs(email, password), "buttonReports"));
            ReportListPage list = Page<ReportListPage>();
            // The list is kept so a test can assert which reports this login may see.
            listed = Reports(list);
            Do(() =>
            {
                ListView view = list.FindByName<ListView>("ListView");
                // Selecting the item is what opens the report; First throws if this login is not
                // offered it.
                view.SelectedItem = view.ItemsSource.Cast<object>().First(item => Description(item) == report);
            });
            return Page<T>();
        }

        static T[] Rows<T>(ContentPage page) =>
            Get(() => Named<RadDataGrid>(page, "grid").ItemsSource?.Cast<T>().ToArray() ?? new T[0]);

        [Fact]
        public void DailyTotalsMatchTheSeededTickets()
        {
            using (NewServer())
            {
                var totals = OpenReport<ReportDailyTotals>("ann@salon.example", "ann-pass", "Daily Totals");
                // Ann sees all three reports; Ben's comparison test expects the goal summary to be
                // missing.
                Assert.Equal(new[] { "Daily Totals", "Comparison Reports", "Employee Goal Summary" }, listed);
                string Figures() => string.Join(" ", Rows<ReportResult>(totals).Select(r => r.Description + "=" + r.CurrentValue));
                Assert.True(Phone.WaitFor(() => Rows<ReportResult>(totals).Length == 6));
                Assert.Equal("Retail=" + 36.ToString("F2") + " Service=" + 165.ToString("F2") + " Gift=" + 50.ToString("F2") +
                    " Clients=2 Services Scheduled=2 Prebooks=1", Figures());

                Choose(totals, "pickerType", "Business Daily Totals");
                // Waiting for the retail figure to change before comparing the whole line keeps
                // the rows from the first load from being read.
                Assert.True(Phone.WaitFor(() => Figures().StartsWith("Retail=" + 54.ToString("F2") + " ")));
                Assert.Equal("Retail=" + 54.ToString("F2") + " Service=" + 205.ToString("F2") + " Gift=" + 50.ToString("F2") +
                    " Clients=3 Services Scheduled=4 Prebooks=2", Figures());

                // The date button opens the hidden picker after its timer.
                var datePicker = Named<Telerik.XamarinForms.Input.RadDatePicker>(totals, "datePicker");
                Click(Named<Button>(totals, "btnDateStart"));
                Assert.True(Phone.WaitFor(() => datePicker.IsOpen));
                // Ten days ahead has no seeded tickets, so the change ends in an alert instead of
                // rows.
                Do(() => datePicker.Date = DateTime.Today.AddDays(10));
                WaitForAlert("Alert: No data to display.");
            }
        }

        [Fact]
        public void ComparisonRowsAndPercentChange()
        {
            using (var server = NewServer())
            {
                var report = OpenReport<ReportComparison>("ann@salon.example", "ann-pass", "Comparison Reports");
                // The first load (this year against the last) ends before the range changes.
                Assert.True(Phone.WaitFor(() => Rows<ReportResult>(report).Length > 0 && !Named<Telerik.XamarinForms.Primitives.RadBusyIndicator>(report, "loadingPanel").IsBusy));
                Do(() =>
                {
                    Picker range = report.FindByName<Picker>("pickerRange");
                    // The range is chosen by Gid; the wait below checks that both the range button
                    // text and the first row reflect it.
                    range.SelectedItem = range.ItemsSource.Cast<SpinnerRecord>().First(r => r.Gid == "L4");
                });
                string Table() => string.Join(" | ", Rows<ReportResult>(report).Select(r => r.Description + " " + r.CurrentValue + " " + r.PctOfValue));
                Assert.True(Phone.WaitFor(() => Get(() => Named<Telerik.XamarinForms.Input.RadButton>(report, "buttonReportRange").Text) == "Yesterday / Today"
                    && Rows<ReportResult>(report).FirstOrDefault()?.CurrentValue == 205.ToString("F2")));
                // Rows are Total, then one per employee. The expected percentages cover a rise, a
                // row shown as n/a, 0.0 % and -100 %; the 0.## format keeps 127.78 at two places
                // and gives -100 none.
                Assert.Equal("Total " + 205.ToString("F2") + " " + 127.78.ToString("0.##") + " % | Ann Lee " + 165.ToString("F2") + " " + 266.67.ToString("0.##") +
                    " % | Ben Cole " + 40.ToString("F2") + " n/a | Cara Diaz " + 0.ToString("F2") + " 0.0 % | Dan Ford " + 0.ToString("F2") + " -100 %", Table());
                // Row 1, a rise, and row 4, a drop of 100 %, must get different colors.
                Assert.Equal("#94c43a", Rows<ReportResult>(report)[1].ItemColor);
                Assert.Equal("#d04b68", Rows<ReportResult>(report)[4].ItemColor);

                // This week runs from its Sunday to today, on a Sunday too; last week is the seven days before.
                Choose(report, "pickerRange", "Last / Current Week");
                // DayOfWeek counts Sunday as 0, so this gives the Sunday of the current week: on a
                // Wednesday it is three days back, and on a Sunday it is today, which makes param4
                // and param5 equal.
                DateTime sunday = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek);
                string week = "tenantid=1001 getreportstat param1=SS param2=L3 param3=USERS param4=" + sunday.ToString("yyyy-MM-dd") + " param5=" + DateTime.Today.ToString("yyyy-MM-dd") +
                    " param6=" + sunday.AddDays(-7).ToString("yyyy-MM-dd") + " param7=" + sunday.AddDays(-1).ToString("yyyy-MM-dd") + " param8=11";
                // The test waits for any request for this range before requiring the exact
                // parameters, so a wrong date range fails on the command list rather than on a
                // timeout.
                Assert.True(Phone.WaitFor(() => server.Commands.Any(c => c.StartsWith("tenantid=1001 getreportstat param1=SS param2=L3"))));
                Assert.Contains(week, server.Commands);

                // The same week rule on a fixed Sunday and Saturday, so a week that starts on the wrong Sunday shows on any day.
                MethodInfo weekOfYear = typeof(ReportComparison).GetMethod("WeekOfYearISO8601", BindingFlags.NonPublic | BindingFlags.Static);
                // Both days must map back to the same Sunday through the private week-number
                // method and FirstDateOfWeekISO8601, which checks the rule at both ends of one
                // week.
                foreach (DateTime day in new[] { new DateTime(2026, 12, 13), new DateTime(2026, 12, 19) })
                    Assert.Equal(new DateTime(2026, 12, 13), ReportComparison.FirstDateOfWeekISO8601(2026, (int)weekOfYear.Invoke(null, new object[] { day })));
            }
        }

        [Fact]
        public void ComparisonWithoutViewAllShowsOnlyTheUsersRow()
        {
            using (NewServer())
            {
                var report = OpenReport<ReportComparison>("ben@salon.example", "ben-pass", "Comparison Reports");
                // Ben's list lacks Employee Goal Summary.
                Assert.Equal(new[] { "Daily Totals", "Comparison Reports" }, listed);
                Assert.True(Phone.WaitFor(() => Rows<ReportResult>(report).Length > 0));
                // Without view-all, exactly one row comes back, and its Id must be 12.
                Assert.Equal("12", Assert.Single(Rows<ReportResult>(report)).Id);
            }
        }

        [Fact]
        public void GoalRowsForARange()
        {
            using (NewServer())
            {
                var goals = OpenReport<ReportEmployeeGoals>("ann@salon.example", "ann-pass", "Employee Goal Summary");
                // Seventeen rows is the full goal list for the default range.
                Assert.True(Phone.WaitFor(() => Rows<GoalReportRow>(goals).Length == 17));
                GoalReportRow Row(string description) => Rows<GoalReportRow>(goals).First(r => r.Description == description);
                // Pct is value over goal: 255 / 2000 gives 12.75%, and further down 2 / 10 gives
                // 20%.
                Assert.Equal(new[] { 255.ToString("F2"), 2000.ToString("F2"), 12.75.ToString("F2") + "%" },
                    new[] { Row("Total Service Dollars").Value, Row("Total Service Dollars").Goal, Row("Total Service Dollars").Pct });
                Assert.Equal("GUEST BUILDING", Row("New Client").Category);
                Assert.Equal(new[] { "2", "10", 20.ToString("F") + "%" }, new[] { Row("New Client").Value, Row("New Client").Goal, Row("New Client").Pct });
                // Rows are grouped by Category, which is why each row carries a category such as
                // GUEST BUILDING.
                Assert.Equal("Category", Get(() => Named<RadDataGrid>(goals, "grid").GroupDescriptors.Single().PropertyName));

                Do(() =>
                {
                    goals.FindByName<Telerik.XamarinForms.Input.RadDatePicker>("datePickerStart").Date = DateTime.Today;
                    goals.FindByName<Telerik.XamarinForms.Input.RadDatePicker>("datePickerEnd").Date = DateTime.Today;
                });
                Click(Named<Button>(goals, "buttonRefresh"));
                // With both start and end set to today, the service total drops to 165, the same
                // service figure the daily totals test expects for Ann.
                Assert.True(Phone.WaitFor(() => Row("Total Service Dollars").Value == 165.ToString("F2")));
            }
        }
    }
}
