/*
 * Shows the work-hour entries for the day chosen in dtpDate. Each date choice runs SetupWorkHours,
 * which fetches that day's entries through WebRequests.GetWorkHours on a background task. It then
 * binds them to ListView on the main thread, sorted by WorkDate. A login error from the fetch
 * instead shows an alert and returns to the root page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;

namespace TelreTo.Views
{
    public partial class WorkHoursPage : ContentPage
    {
        public WorkHoursPage()
        {
            InitializeComponent();

            dtpDate.DefaultHighlightedDate = DateTime.Now.Date;
            dtpDate.Date = DateTime.Now;
        }

        private async void SetupWorkHours()
        {
            try
            {
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    string workDate = dtpDate.Date.Value.ToString("yyyy-MM-dd");
                    var workList = WebRequests.GetWorkHours(workDate, out outError).OrderBy(item => item.WorkDate);

                    // List and alert updates are posted to the main thread because this code runs
                    // inside Task.Run.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The lowercase check matches a "login:" marker in any letter case.
                        if (outError.ToLower().Contains("login:"))
                        {
                            App.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            App.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (workList.Count() > 0)
                            ListView.ItemsSource = workList;
                        else
                            ListView.ItemsSource = null;
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        private void dtpDate_SelectionChanged(object sender, EventArgs e)
        {
            // A cleared picker has no value, so the current list stays as it is.
            if (dtpDate.Date.HasValue)
            {
                SetupWorkHours();
            }
        }
    }
}
