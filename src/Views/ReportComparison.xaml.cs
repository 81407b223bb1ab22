/*
 * Shows a comparison report: the user picks a measure and a date range, the page works out a
 * current and a previous period, fetches totals for both, and lists the rows in a grid. The
 * constructor fills both pickers while their handlers are muted, stores the first entry of each,
 * then starts the first load. Each picker change stores the new selection, updates its button text
 * and starts another load. A load runs the date maths and web calls on a worker thread, then
 * queues the grid update on the main thread. Every load takes a sequence number so results and
 * busy-state changes from superseded loads are dropped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelreTo;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportComparison : ContentPage
    {
        /// <summary>
        /// True while the constructor sets the pickers, so both selection handlers return without
        /// storing anything or starting a load.
        /// </summary>
        bool cancelRefresh;
        /// <summary>
        /// Sequence number of the most recent load; each SetupReports call captures its own value
        /// and compares it against this field later.
        /// </summary>
        int loadCount = 0;
        /// <summary>
        /// Each Gid in this list is sent to GetReportTotals as the report type code.
        /// </summary>
        List<SpinnerRecord> pickerTypeList;
        /// <summary>
        /// Read on the worker thread by SetupReports; it is set only by the constructor and by
        /// picker_SelectedIndexChanged.
        /// </summary>
        SpinnerRecord pickerTypeSelectedItem;
        /// <summary>
        /// Each Gid in this list chooses a branch of the date maths in SetupReports and is also
        /// sent to GetReportTotals.
        /// </summary>
        List<SpinnerRecord> pickerRangeList;
        SpinnerRecord pickerRangeSelectedItem;

        public ReportComparison()
        {
            InitializeComponent();
            // Must be set before SelectedItem is assigned below, or the handlers could start a
            // load before both selected-item fields exist.
            cancelRefresh = true;
            pickerTypeList = new List<SpinnerRecord>();
            pickerTypeList.Add(new SpinnerRecord("SS", "Compare Service $"));
            pickerTypeList.Add(new SpinnerRecord("RS", "Compare Retail $"));
            pickerTypeList.Add(new SpinnerRecord("TS", "Compare Total $"));
            pickerTypeList.Add(new SpinnerRecord("PB", "Compare Prebooks"));
            pickerTypeList.Add(new SpinnerRecord("RTS", "Compare RTS %"));
            pickerTypeList.Add(new SpinnerRecord("NS", "Compare Services"));
            pickerTypeList.Add(new SpinnerRecord("NC", "Compare Clients"));
            pickerType.ItemsSource = pickerTypeList;
            pickerType.SelectedItem = pickerTypeList[0];

            pickerRangeList = new List<SpinnerRecord>();
            pickerRangeList.Add(new SpinnerRecord("P1", "Prior Year - Year"));
            pickerRangeList.Add(new SpinnerRecord("P2", "Prior Year - Month"));
            pickerRangeList.Add(new SpinnerRecord("P3", "Prior Year - Week"));
            pickerRangeList.Add(new SpinnerRecord("P4", "Prior Year - Day"));
            pickerRangeList.Add(new SpinnerRecord("L1", "Last / Current Year"));
            pickerRangeList.Add(new SpinnerRecord("L2", "Last / Current Month"));
            pickerRangeList.Add(new SpinnerRecord("L3", "Last / Current Week"));
            pickerRangeList.Add(new SpinnerRecord("L4", "Yesterday / Today"));
            pickerRange.ItemsSource = pickerRangeList;
            pickerRange.SelectedItem = pickerRangeList[0];


            // The fields and button texts are set directly here because the handlers were muted;
            // the texts match the descriptions of entry 0.
            pickerTypeSelectedItem = pickerTypeList[0];
            buttonReportType.Text = "Compare Service $";
            pickerRangeSelectedItem = pickerRangeList[0];
            buttonReportRange.Text = "Prior Year - Year";

            cancelRefresh = false;
            // Called only after cancelRefresh is reset, so the first load reads both stored
            // selections.
            SetupReports();
        }

        /// <summary>
        /// Builds both date ranges from the stored range Gid, requests the totals, keeps only
        /// permitted rows, and hands the rows or an error to the main thread.
        /// </summary>
        async void SetupReports()
        {
            // Only the latest load fills the grid and clears the busy indicator.
            int load = ++loadCount;
            try
            {
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    List<ReportResult> dtReport = new List<ReportResult>();
                    // If the range Gid matches no branch, all four dates stay at today.
                    DateTime currentStart = DateTime.Now;
                    DateTime currentEnd = DateTime.Now;
                    DateTime previousStart = DateTime.Now;
                    DateTime previousEnd = DateTime.Now;

                    if (pickerRangeSelectedItem.Gid == "P1")
                    {
                        //Prior - Year
                        currentStart = DateTime.Parse(DateTime.Now.ToString("yyyy") + "-01-01");
                        // Year to date compared with the same span a year earlier; AddYears moves
                        // a 29 February to 28 February.
                        currentEnd = DateTime.Now;
                        previousStart = currentStart.AddYears(-1);
                        previousEnd = currentEnd.AddYears(-1);
                    }
                    else if (pickerRangeSelectedItem.Gid == "P2")
                    {
                        //Prior - Month
                        currentStart = DateTime.Parse(DateTime.Now.ToString("yyyy") + "-" + DateTime.Now.ToString("MM") + "-01");
                        // Month to date compared with the same days of that month a year earlier.
                        currentEnd = DateTime.Now;
                        previousStart = currentStart.AddYears(-1);
                        previousEnd = currentEnd.AddYears(-1);
                    }
                    else if (pickerRangeSelectedItem.Gid == "P3")
                    {
                        //Prior - Week
                        int iWeek = WeekOfYearISO8601(DateTime.Now);
                        // The ISO-named helpers count weeks from Sunday: the week number is taken
                        // from the Thursday of the current week, so it is a week of that
                        // Thursday's year, and the week start found is always a Sunday.
                        int iYear = DateTime.Now.AddDays(4 - (int)DateTime.Now.DayOfWeek).Year;
                        // Sunday that starts the current week, found from the Thursday-based week
                        // number and year.
                        DateTime firstDayOfWeek = FirstDateOfWeekISO8601(iYear, iWeek);
                        // Whole days since that Sunday, e.g. 3 on a Wednesday afternoon.
                        int dayDiff = (DateTime.Now - firstDayOfWeek).Days;
                        currentStart = firstDayOfWeek;
                        currentEnd = DateTime.Now;
                        // Sunday of the same week number one year earlier.
                        previousStart = FirstDateOfWeekISO8601(iYear - 1, iWeek);
                        // Ends the previous span the same number of days after its Sunday, so both
                        // spans cover equal days, e.g. Sunday to Wednesday.
                        previousEnd = previousStart.AddDays(dayDiff);
                    }
                    else if (pickerRangeSelectedItem.Gid == "P4")
                    {
                        //Prior - Day
                        currentStart = DateTime.Now;
                        currentEnd = DateTime.Now;
                        // A single day compared with the same date a year earlier.
                        previousStart = DateTime.Now.AddYears(-1);
                        previousEnd = DateTime.Now.AddYears(-1);
                    }
                    else if (pickerRangeSelectedItem.Gid == "L1")
                    {
                        //Last - Year
                        currentStart = DateTime.Parse(DateTime.Now.ToString("yyyy") + "-01-01");
                        currentEnd = DateTime.Now;
                        previousStart = currentStart.AddYears(-1);
                        // The whole previous year, from its 1 January to the day before this
                        // year's 1 January.
                        previousEnd = previousStart.AddYears(1).AddDays(-1);
                    }
                    else if (pickerRangeSelectedItem.Gid == "L2")
                    {
                        //Last - Month
                        currentStart = DateTime.Parse(DateTime.Now.ToString("yyyy") + "-" + DateTime.Now.ToString("MM") + "-01");
                        currentEnd = DateTime.Now;
                        previousStart = currentStart.AddMonths(-1);
                        // The whole previous month whatever its length, e.g. from the 1st of the
                        // previous month to the day before this month's 1st.
                        previousEnd = previousStart.AddMonths(1).AddDays(-1);
                    }
                    else if (pickerRangeSelectedItem.Gid == "L3")
                    {
                        //Last - Week
                        int iWeek = WeekOfYearISO8601(DateTime.Now);
                        int iYear = DateTime.Now.AddDays(4 - (int)DateTime.Now.DayOfWeek).Year;
                        currentStart = FirstDateOfWeekISO8601(iYear, iWeek);
                        currentEnd = DateTime.Now;
                        // The whole previous week, from its Sunday to the Saturday six days later.
                        previousStart = currentStart.AddDays(-7);
                        previousEnd = previousStart.AddDays(6);
                    }
                    else if (pickerRangeSelectedItem.Gid == "L4")
                    {
                        //Last - Day
                        currentStart = DateTime.Now;
                        currentEnd = DateTime.Now;
                        // Today compared with yesterday.
                        previousStart = DateTime.Now.AddDays(-1);
                        previousEnd = DateTime.Now.AddDays(-1);
                    }

                    //Set the Start and End Times
                    currentStart = StartOfDay(currentStart);
                    // Only the date part reaches the requests, because each value is formatted as
                    // yyyy-MM-dd below.
                    currentEnd = EndOfDay(currentEnd);
                    previousStart = StartOfDay(previousStart);
                    previousEnd = EndOfDay(previousEnd);

                    // An error from this call is kept when the total call below also runs, so a
                    // login error here still reaches the check on the main thread.
                    dtReport = WebRequests.GetReportTotals(false, pickerTypeSelectedItem.Gid, pickerRangeSelectedItem.Gid, currentStart.ToString("yyyy-MM-dd"), currentEnd.ToString("yyyy-MM-dd"), previousStart.ToString("yyyy-MM-dd"), previousEnd.ToString("yyyy-MM-dd"), Settings.gCompanyRecord.EmployeeId, out outError);
                    // A second request with true as its first argument; only its first row is used
                    // and it is placed at the top of the list.
                    if (Settings.gCompanyRecord.SecViewAllEmployeesOnReports)
                    {
                        string totalError = "";
                        List<ReportResult> dtTotal = WebRequests.GetReportTotals(true, pickerTypeSelectedItem.Gid, pickerRangeSelectedItem.Gid, currentStart.ToString("yyyy-MM-dd"), currentEnd.ToString("yyyy-MM-dd"), previousStart.ToString("yyyy-MM-dd"), previousEnd.ToString("yyyy-MM-dd"), Settings.gCompanyRecord.EmployeeId, out totalError);
                        // The first call's error wins; the total call's error is used only when
                        // the first reported none.
                        if (outError == "")
                        {
                            outError = totalError;
                        }
                        // A null or empty total result leaves the list unchanged.
                        if (dtTotal != null && dtTotal.Count > 0)
                        {
                            dtReport.Insert(0, dtTotal[0]);
                        }
                    }

                    //Check to see if the report is only for the matching logged in user
                    if (!Settings.gCompanyRecord.SecViewAllEmployeesOnReports)
                    {
                        // Walks backwards so RemoveAt does not shift rows that are still to be
                        // checked.
                        for (int i = dtReport.Count - 1; i >= 0; i--)
                        {
                            // Without the view-all right, only rows whose Id equals the logged-in
                            // employee's Id stay.
                            if (dtReport[i].Id != Settings.gCompanyRecord.EmployeeId)
                            {
                                dtReport.RemoveAt(i);
                            }
                        }
                    }


                    //Set the data to the grid
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A newer load has started since this one; it returns before any alert as
                        // well as before the grid update.
                        if (load != loadCount)
                        {
                            return;
                        }
                        // The match ignores case, but the Replace in the alert text removes only
                        // the upper-case prefix.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            // Leaves the page by returning to the root of the navigation stack.
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else
                        {
                            // An empty result keeps whatever the grid showed before and only
                            // raises an alert.
                            if (dtReport.Count > 0)
                            {
                                grid.ItemsSource = dtReport;
                            }
                            else
                            {
                                DisplayAlert("Alert", "No data to display.", "OK");
                            }
                        }
                    });
                });
            }
            finally
            {
                // The busy indicator is cleared when the latest load's background task ends, which
                // can be before the queued grid update has run.
                if (load == loadCount)
                {
                    loadingPanel.IsBusy = false;
                }
            }
        }

        /// <summary>
        /// Formats the date, appends midnight and parses the string back; the result has kind
        /// Unspecified, and if parsing failed it is the default DateTime.
        /// </summary>
        public DateTime StartOfDay(DateTime dDate)
        {
            DateTime dRet;
            DateTime.TryParseExact(dDate.ToString("yyyy-MM-dd") + " 00:00:00", "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dRet);
            return dRet;
        }

        /// <summary>
        /// Same round trip with 23:59:59 and no fractional seconds, so the final part of the last
        /// second falls outside the result.
        /// </summary>
        public DateTime EndOfDay(DateTime dDate)
        {
            DateTime dRet;
            DateTime.TryParseExact(dDate.ToString("yyyy-MM-dd") + " 23:59:59", "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out dRet);
            return dRet;
        }

        /// <summary>
        /// Uses the current culture's calendar with Sunday-first weeks under the FirstDay rule, so
        /// the result is a Sunday-based week number, not an ISO week.
        /// </summary>
        static int WeekOfYearISO8601(DateTime date)
        {
            int day = (int)System.Globalization.CultureInfo.CurrentCulture.Calendar.GetDayOfWeek(date);
            // Days are shifted to the Thursday of the same Sunday-to-Saturday week, e.g. Sunday
            // goes forward 4 days and Saturday back 2.
            return System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date.AddDays(4 - day), System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        }

        /// <summary>
        /// Returns the Sunday that starts the given week of the year, using the same Sunday-first
        /// counting as WeekOfYearISO8601.
        /// </summary>
        public static DateTime FirstDateOfWeekISO8601(int year, int weekOfYear)
        {
            DateTime jan1 = new DateTime(year, 1, 1);
            // Under the FirstDay rule, 1 January is always in week 1, so this value is 1 and the
            // branch below runs.
            int daysOffset = System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(jan1, System.Globalization.CalendarWeekRule.FirstDay, DayOfWeek.Sunday);

            int weekNum = weekOfYear;
            if (daysOffset <= 1)
            {
                // Makes the week number zero-based, e.g. week 3 becomes 2 and lands on 15 January
                // before the step back.
                weekNum--;
            }

            DateTime firstWeekDay = jan1.AddDays(7 * weekNum);
            // DayOfWeek counts Sunday as 0, so this steps back to that week's Sunday, which for
            // week 1 can fall in the previous December.
            firstWeekDay = firstWeekDay.AddDays(-(int)firstWeekDay.DayOfWeek);

            return firstWeekDay;
        }

        void buttonReportType_Clicked(object sender, System.EventArgs e)
        {
            // Focusing the hidden picker opens its list; the pick is handled in
            // picker_SelectedIndexChanged.
            pickerType.Focus();
        }
        void picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignored while the constructor is setting up the pickers.
            if (!cancelRefresh)
            {
                // Stored for the worker thread, which reads this field instead of the picker.
                pickerTypeSelectedItem = (SpinnerRecord)pickerType.SelectedItem;
                buttonReportType.Text = ((SpinnerRecord)pickerType.SelectedItem).Description;
                SetupReports();
            }
        }

        void buttonReportRange_Clicked(object sender, System.EventArgs e)
        {
            // Opens the range picker list; the pick is handled in
            // pickerRange_SelectedIndexChanged.
            pickerRange.Focus();
        }
        void pickerRange_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!cancelRefresh)
            {
                // Stored for the worker thread, whose date branches switch on this field's Gid.
                pickerRangeSelectedItem = (SpinnerRecord)pickerRange.SelectedItem;
                buttonReportRange.Text = ((SpinnerRecord)pickerRange.SelectedItem).Description;
                SetupReports();
            }
        }
    

    }
}
