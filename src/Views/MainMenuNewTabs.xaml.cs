/*
 * A main menu page that shows the logged-in employee's appointments for today and sends taps on to
 * other pages. The constructor hides the Tasks button unless the company record in Settings is
 * preferred, and on Android it removes spacing that only iOS needs. Each time the page appears, it
 * fetches appointments on a worker thread, then filters and binds them on the main thread. Most
 * feature handlers check a permission flag on the shared company record before they push a page.
 * Logoff clears the stored login details and pops back to the root page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TelreTo.Models;
using System.Threading.Tasks;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuNewTabs : ContentPage
    {
        public MainMenuNewTabs()
        {

            InitializeComponent();

            // Visibility depends only on IsPreferred, while btnTasks_Clicked checks
            // SecTaskListAccess, so a visible button can still show the warning.
            btnTasks.IsVisible = Settings.gCompanyRecord.IsPreferred;

            //set the back color of the bottom bar to same as buttons
            gridMain.BackgroundColor = Color.FromRgb(236, 240, 241);

            //Android only does not support Safe Areas
            if (Device.RuntimePlatform == Device.Android)
            {
                // These Android-only values replace the sizes set in the markup; iOS keeps the
                // markup values.
                HeaderLabel.FontSize = 18;
                lblMenu.FontSize = 24;
                lblMenu.Padding = new Thickness(12, 8, 0, 0);
                lblLogoff.Padding = new Thickness(0, 0, 10, 0);
                cviosSpacing.HeightRequest = 0;
                root.RowDefinitions[0].Height = 0;      //hide the iOS Only row
            }
        }

        protected override void OnAppearing()
        {
            // This runs on every appearance, including a return from a pushed page, so the
            // appointment list is fetched again each time.
            GetAppointmentData();
        }

        void buttonApptsTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // PushAsync is not awaited, so the handler returns before navigation finishes.
            if (Settings.gCompanyRecord.SecAppointments)
                Navigation.PushAsync(new SchedulePage());

            else
                DisplayAlert("Warning", "You do not have access to this feature.", "OK");

        }

        void buttonClientsTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (Settings.gCompanyRecord.SecClientListAccess)
                Navigation.PushAsync(new ClientListPage());

            else
                DisplayAlert("Warning", "You do not have access to this feature.", "OK");

        }

        void buttonWorkHoursTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            // Unlike the other feature buttons, work hours opens without checking any permission
            // flag.
            Navigation.PushAsync(new WorkHoursPage());


        }

        void buttonReportsTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Reports also open without checking any permission flag.
            Navigation.PushAsync(new ReportListPage());
        }

        void buttonLogoffTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {

            // Login details are cleared before the pop, so the root page no longer finds the
            // stored login.
            Settings.ClearLoginDetails();

            //kick back to main
            Navigation.PopToRootAsync();
        }

        /// <summary>
        /// Does the same as the logoff handler above, but awaits the pop.
        /// </summary>
        async void LogoffTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Settings.ClearLoginDetails();

            //kick back to main
            await Navigation.PopToRootAsync();
        }

        private void btnEmployees_Clicked(object sender, EventArgs e)
        {
            if (Settings.gCompanyRecord.SecEmployeeListAccess)
                Navigation.PushAsync(new EmployeeListPage());

            else
                DisplayAlert("Warning", "You do not have access to this feature.", "OK");

            // The drawer closes whether or not access was granted.
            drawer.IsOpen = false;
        }

        private void btnServices_Clicked(object sender, EventArgs e)
        {
            if (Settings.gCompanyRecord.SecServiceListAccess)
                Navigation.PushAsync(new ServiceListPage());

            else
                DisplayAlert("Warning", "You do not have access to this feature.", "OK");

            drawer.IsOpen = false;

        }

        private void btnProducts_Clicked(object sender, EventArgs e)
        {
            if (Settings.gCompanyRecord.SecRetailListAccess)
                Navigation.PushAsync(new ProductListPage());

            else
                DisplayAlert("Warning", "You do not have access to this feature.", "OK");

            drawer.IsOpen = false;
        }

        private void btnTasks_Clicked(object sender, EventArgs e)
        {
            if (Settings.gCompanyRecord.SecTaskListAccess)
                Navigation.PushAsync(new TaskListPage());

            else
                DisplayAlert("Warning", "You do not have access to this feature.", "OK");

            drawer.IsOpen = false;
        }

        void lblMenuTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            drawer.IsOpen = !drawer.IsOpen;

        }
        /// <summary>
        /// Callers can't await this async void method. The finally block clears the busy indicator
        /// once Task.Run completes, whether it succeeds or throws.
        /// </summary>
        public async void GetAppointmentData()
        {
            try
            {
                loadingPanel.IsBusy = true;

                await Task.Run(() => { //start async thread here

                    var outError = "";
                    // Start and end are both today's date in yyyy-MM-dd form, so only today's
                    // appointments are requested.
                    var appointments = WebRequests.GetAppointments(Settings.gCompanyRecord.CompanyId, Settings.gCompanyRecord.EmployeeId, System.DateTime.Now.ToString("yyyy-MM-dd"), System.DateTime.Now.ToString("yyyy-MM-dd"), false, out outError);

                    // The grid and alerts are touched only on the main thread, so the results are
                    // marshalled there.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The match ignores case, but Replace removes only the exact uppercase
                        // prefix from the message.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync();
                            // Returning here skips binding, so the grid keeps whatever items it
                            // showed before.
                            return;
                        }

                        if (appointments != null && appointments.Appointments != null && appointments.Appointments.Count > 0)
                        {
                            //Remove anything that is not phase 1 or is a blocked entry
                            for (var i = appointments.Appointments.Count - 1; i >= 0; i--)
                            {
                                // The loop walks backwards so RemoveAt never shifts an unvisited
                                // item. With three items where index 1 is Block "A", removing
                                // index 1 only moves index 2, which was already checked.
                                if (appointments.Appointments[i].Phase != "1" || appointments.Appointments[i].Block == "A")
                                {
                                    appointments.Appointments.RemoveAt(i);
                                }
                                else
                                {   //do some translation of values here
                                    // The stored start time is rewritten in place as a short time
                                    // in the current culture. For example, 14:30:00 becomes 2:30
                                    // PM under en-US. A value that DateTime.Parse can't read
                                    // throws here.
                                    appointments.Appointments[i].ApptStartTime = DateTime.Parse(appointments.Appointments[i].ApptStartTime).ToShortTimeString();
                                }
                            }

                            grid.ItemsSource = appointments.Appointments;
                        }
                        else
                        {
                            // An empty list is bound so that items from an earlier load are
                            // cleared.
                            var data = new WebRequests.AppointmentLists() { Appointments = new List<ApptRecord>() };
                            grid.ItemsSource = data.Appointments;
                        }

                    });
                }); //end async thread here

            }
            finally
            {
                loadingPanel.IsBusy = false;
            }

        }

        void buttonHamburgerTapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Toggles the drawer in the same way as the menu label handler.
            drawer.IsOpen = !drawer.IsOpen;
        }
    }
}
