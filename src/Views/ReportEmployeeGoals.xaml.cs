/*
 * Code-behind for a page that shows employee goals for a date range in a grid grouped by category.
 * The constructor seeds a seven-day range ending now, syncs the date pickers and their button
 * labels, and loads the report once. SetupReports fetches rows on a background task using the
 * startDate and endDate fields, then updates the grid or alerts on the main thread. The picker
 * handlers keep those fields and the button labels current, and the refresh button re-reads the
 * pickers before reloading.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.DataGrid;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Data;
using Telerik.XamarinForms.Common.Data;
using Telerik.XamarinForms.Common;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportEmployeeGoals : ContentPage
    {
        /// <summary>
        /// Stays true while the constructor sets the pickers; the refresh handler does nothing
        /// while it is true.
        /// </summary>
        bool cancelRefresh;
        DateTime startDate;
        DateTime endDate;

        public ReportEmployeeGoals()
        {
            InitializeComponent();
            cancelRefresh = true;
            // For example, if it is now the 10th, the range starts on the 3rd of the same month.
            this.startDate = DateTime.Now.AddDays(-7);
            this.endDate = DateTime.Now;
            this.datePickerStart.Date = this.startDate;
            this.datePickerEnd.Date = this.endDate;
            this.btnDateStart.Text = startDate.ToShortDateString();
            this.btnDateEnd.Text = endDate.ToShortDateString();
            cancelRefresh = false;
            // Adds a Category grouping only when none exists yet, so grouping is never doubled.
            if (!grid.GroupDescriptors.Where(d => (d as PropertyGroupDescriptor).PropertyName.Equals("Category")).Any())
            {
                grid.GroupDescriptors.Add(new PropertyGroupDescriptor() { PropertyName = "Category" });
            }
            SetupReports();
        }
        private async void SetupReports()
        {
            // The finally clears the busy indicator when the background task finishes, including
            // when it throws.
            try
            {
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    // Dates are sent as year-month-day strings, together with the employee and
                    // company from the global company record.
                    var dtReport = WebRequests.GetEmployeeGoals(this.startDate.ToString("yyyy-MM-dd"),this.endDate.ToString("yyyy-MM-dd"),Settings.gCompanyRecord.EmployeeId, Settings.gCompanyRecord.CompanyId, out outError);
                    // Grid and alert updates must run on the main thread, so the results are
                    // marshalled back here.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            // After a login error the page stack is popped to the root page.
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (dtReport.Count > 0)
                        {
                            grid.ItemsSource = dtReport;
                        }
                        else
                        {
                            // An empty result clears any earlier rows before the alert is shown.
                            grid.ItemsSource = null;
                            this.DisplayAlert("Alert", "No data to display.", "OK");
                        }
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        private void buttonRefresh_Clicked(object sender, EventArgs e)
        {
            if (!cancelRefresh)
            {
                startDate = datePickerStart.Date.Value;
                endDate = datePickerEnd.Date.Value;
                SetupReports();
            }
        }

        private void btnDateStart_Clicked(object sender, EventArgs e)
        {
            // Opens the picker once after half a second; returning false stops the timer from
            // repeating.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                this.datePickerStart.ToggleCommand.Execute(null);
                return false;
            });
        }

        private void btnDateEnd_Clicked(object sender, EventArgs e)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                this.datePickerEnd.ToggleCommand.Execute(null);
                return false;
            });
        }

        /// <summary>
        /// Keeps the field and the button label in step with the picker.
        /// </summary>
        private void datePickerStart_SelectionChanged(object sender, EventArgs e)
        {
            this.startDate = datePickerStart.Date.Value;
            this.btnDateStart.Text = datePickerStart.Date.Value.ToShortDateString();
        }

        private void datePickerEnd_SelectionChanged(object sender, EventArgs e)
        {
            this.endDate = datePickerEnd.Date.Value;
            this.btnDateEnd.Text = datePickerEnd.Date.Value.ToShortDateString();
        }
    }
}
