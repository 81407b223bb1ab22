/*
 * Shows a list of reports that depends on flags in the company record, and opens the matching
 * report page when a row is tapped. The constructor builds the list once, and the selection
 * handler then uses each entry's numeric Id to pick which page to push.
 */
using System;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportListPage: ContentPage
    {
        public ReportListPage()
        {
            InitializeComponent();
            // This call must follow InitializeComponent, because it writes to the ListView that
            // the markup creates.
            SetupReports();
        }

        private void SetupReports()
        {
            List<ReportRecord> reportlist = new List<ReportRecord>();
            if (Settings.gCompanyRecord.SecEmployeeSalesSheet)
            {
                reportlist.Add(new ReportRecord(1, "Daily Totals"));
                // The comparison entry appears only when the sales-sheet flag is also set, since
                // it sits inside that branch.
                if (Settings.gCompanyRecord.AllowEnhancedReporting)
                {
                    reportlist.Add(new ReportRecord(4, "Comparison Reports"));
                }
            }

            if (Settings.gCompanyRecord.SecEmployeeGoalReport && Settings.gCompanyRecord.IsUltimate)
            {
                reportlist.Add(new ReportRecord(3, "Employee Goal Summary"));
            }
            ListView.ItemsSource = reportlist;
        }

        async void ListView_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {

                // An Id other than 1, 3 or 4 pushes no page.
                if (((ReportRecord)e.SelectedItem).Id == 1)
                {
                    await Navigation.PushAsync(new ReportDailyTotals());
                }
                else if (((ReportRecord)e.SelectedItem).Id == 3)
                {
                    await Navigation.PushAsync(new ReportEmployeeGoals());
                }
                else if (((ReportRecord)e.SelectedItem).Id == 4)
                {
                    await Navigation.PushAsync(new ReportComparison());
                }
            }
            // Resetting the selection raises this handler again with a null item, which the check
            // above skips, and lets the same row be tapped again.
            ListView.SelectedItem = null;
        }



    }
}
