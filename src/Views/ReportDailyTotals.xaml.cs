/*
 * Shows daily sales totals for one date, either for the signed-in employee or, when the company
 * setting allows it, for the whole business. The constructor fills the report-type picker and runs
 * the first load. Later date or type changes call SetupReports again. Each load fetches on a
 * background task and hands the rows to the main thread, where a counter drops results from any
 * call that is no longer the latest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportDailyTotals : ContentPage
    {
        /// <summary>
        /// True while the constructor sets the controls, so the change handlers don't start extra
        /// loads.
        /// </summary>
        bool cancelRefresh;
        List<SpinnerRecord> pickerTypeList;
        SpinnerRecord pickerTypeSelectedItem;
        /// <summary>
        /// Each SetupReports call increments this; a call whose number no longer matches has been
        /// superseded.
        /// </summary>
        int loadCount = 0;

        public ReportDailyTotals()
        {
            InitializeComponent();
            cancelRefresh = true;
            datePicker.Date = DateTime.Now;
            btnDateStart.Text = DateTime.Now.ToShortDateString();
            pickerTypeList = new List<SpinnerRecord>();
            pickerTypeList.Add(new SpinnerRecord("EDT", "My Daily Totals"));
            // Only companies that allow viewing all employees on reports get the business-wide
            // option; otherwise the picker has a single entry.
            if(Settings.gCompanyRecord.SecViewAllEmployeesOnReports)
            {
                pickerTypeList.Add(new SpinnerRecord("BDT", "Business Daily Totals"));
            }
            pickerType.ItemsSource = pickerTypeList;
            pickerType.SelectedItem = pickerTypeList[0];
            pickerTypeSelectedItem = pickerTypeList[0];
            buttonReportType.Text = "My Daily Totals";
            cancelRefresh = false;
            SetupReports();
        }

        /// <summary>
        /// async void, so callers cannot await it; overlapping calls may finish in any order, and
        /// only the latest fills the grid and clears the busy indicator.
        /// </summary>
        private async void SetupReports()
        {
            // Two quick date changes give loads 1 and 2; when load 1's result arrives, loadCount
            // is 2, so it is dropped.
            int load = ++loadCount;
            try 
            { 
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    List<ReportResult> dtReport = new List<ReportResult>();
                    // The GID sets the scope: BDT passes true for business totals, and EDT passes
                    // false.
                    dtReport = WebRequests.GetDailySalesTotals(pickerTypeSelectedItem.Gid == "BDT", datePicker.Date.Value.ToString("yyyy-MM-dd"), Settings.gCompanyRecord.EmployeeId, out outError);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (load != loadCount)
                        {
                            return;
                        }
                        // An error containing "login:" in any case ends the session view: the
                        // alert shows the message without the prefix, and the app returns to its
                        // root page.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }
                        // An empty result clears the previous rows and shows a notice.
                        if (dtReport.Count > 0)
                        {
                            grid.ItemsSource = dtReport;
                        }
                        else { grid.ItemsSource = null; DisplayAlert("Alert", "No data to display.", "OK"); }

                        return;
                    });
                    });
            }
            finally
            {
                // This way an older call finishing first cannot hide the indicator while a newer
                // load is still running.
                if (load == loadCount)
                {
                    loadingPanel.IsBusy = false;
                }
            }
        }

        private void datePicker_SelectionChanged(object sender, EventArgs e)
        {
            if (!cancelRefresh)
            { 
                // A cleared date leaves the button text and report unchanged.
                if (datePicker.Date.HasValue)
                {
                    btnDateStart.Text = datePicker.Date.Value.ToShortDateString();
                    SetupReports();
                }
            }
        }

        private void buttonReportType_Clicked(object sender, EventArgs e)
        {
            pickerType.Focus();
        }

        private void picker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!cancelRefresh)
            {            
                // The field is set before loading because the background task reads it rather than
                // the picker.
                pickerTypeSelectedItem = (SpinnerRecord)pickerType.SelectedItem;
                buttonReportType.Text = ((SpinnerRecord)pickerType.SelectedItem).Description;
                SetupReports();
            }
        }

        private void btnDateStart_Clicked(object sender, EventArgs e)
        {
            // Opens the date picker after half a second; returning false makes the timer fire
            // once.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { datePicker.ToggleCommand.Execute(null); return false; });
        }
    }
}
