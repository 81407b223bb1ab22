/*
 * Lets the user create or edit a blocked time slot on a schedule. One constructor starts a new
 * appointment with the employee and company IDs from the current company record. The other fills
 * the date and time pickers from an existing appointment. Saving joins the date picker's day with
 * the start and end picker times, sets default notes and validates the result. It then calls
 * WebRequests.AddUpdateBlock on a background thread and handles the outcome on the main thread. On
 * success it moves the parent SchedulePage to the saved date and reloads it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;


namespace TelreTo.Views
{
    public partial class AddBlockView : ContentPage
    {
        //************************************************************
        TelreTo.Models.CustomAppointment appointmentDetails;
        /// <summary>
        /// The schedule page that opened this one; after a successful save it is moved to the saved
        /// date and told to reload.
        /// </summary>
        SchedulePage ParentPage;
        /// <summary>
        /// Stays at 15 for the first constructor. It is sent with the save request and, when
        /// prefilled, becomes the pickers' minute step.
        /// </summary>
        int ApptTimeSlotMinutes = 15;

        //************************************************************
        public AddBlockView(SchedulePage parentPage)
        {
            InitializeComponent();
            ParentPage = parentPage;
            
            appointmentDetails = new TelreTo.Models.CustomAppointment();
            appointmentDetails.EmployeeId = Settings.gCompanyRecord.EmployeeId;
            appointmentDetails.CompanyId = Settings.gCompanyRecord.CompanyId;
        }

        //************************************************************
        public AddBlockView(SchedulePage parentPage, Models.CustomAppointment appt, int apptTimeSlotMinutes)
        {
            InitializeComponent();
            ParentPage = parentPage;
            appointmentDetails = appt;
            ApptTimeSlotMinutes = apptTimeSlotMinutes;

            // With a null appointment the controls keep their default values.
            if (appt != null)
            {
                //Get the day from the appointment
                btnDateStart.Text = appointmentDetails.StartDate.ToShortDateString();
                datePickerStart.Date = appointmentDetails.StartDate;

                //Get start time from appointment
                btnTimeStart.Text = appointmentDetails.StartDate.ToShortTimeString();
                timePickerStart.Time = appointmentDetails.StartDate.TimeOfDay;
                // Limits choices to multiples of the slot length; with 15 the minutes offered are
                // 00, 15, 30 and 45.
                timePickerStart.MinuteStep = apptTimeSlotMinutes;

                //Get end time from appointment
                btnTimeEnd.Text = appointmentDetails.EndDate.ToShortTimeString();
                timePickerEnd.Time = appointmentDetails.EndDate.TimeOfDay;
                timePickerEnd.MinuteStep = apptTimeSlotMinutes;

                // Notes are copied only for an appointment that already has a detail ID; otherwise
                // the field starts empty and saving fills in "Blocked Time".
                if (!string.IsNullOrEmpty(appointmentDetails.ApptDetailId))
                {
                    edtNotes.Text = appointmentDetails.Notes;
                }
            }
        }

        //--------------------------------------------------------
        private async void CancelTapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        //--------------------------------------------------------
        private void SaveTapped(object sender, EventArgs e)
        {
            // Set appt start/end values
            DateTime dtStart;
            // The hour and minute are spliced into the format string as literal digits, so 9 hours
            // and 5 minutes give the date followed by "9:5:00", which TryParse reads as 09:05. A
            // failed parse leaves DateTime.MinValue, which the ten-year check below rejects.
            DateTime.TryParse(datePickerStart.Date.Value.ToString("yyyy-MM-dd " + timePickerStart.Time.Value.Hours.ToString() + ":" + timePickerStart.Time.Value.Minutes.ToString() + ":00"), out dtStart);
            DateTime dtEnd;
            // The end time is combined with the start picker's date, so both ends of the block
            // fall on the same day.
            DateTime.TryParse(datePickerStart.Date.Value.ToString("yyyy-MM-dd " + timePickerEnd.Time.Value.Hours.ToString() + ":" + timePickerEnd.Time.Value.Minutes.ToString() + ":00"), out dtEnd);

            appointmentDetails.StartDate = dtStart;
            appointmentDetails.EndDate = dtEnd;
            appointmentDetails.Notes = edtNotes.Text ?? "";

            // Empty or whitespace-only notes are replaced with a fixed label.
            if (appointmentDetails.Notes.Trim() == "")
            {
                appointmentDetails.Notes = "Blocked Time";
            }


            // Validation
            if (string.IsNullOrEmpty(appointmentDetails.EmployeeId))
            {
                // Each alert is shown without awaiting it, and the return stops the save.
                Application.Current.MainPage.DisplayAlert("Warning", "Employee selection missing", "OK");
                return;
            }

            // Catches DateTime.MinValue left by a failed parse, as well as any start more than ten
            // years in the past.
            if (appointmentDetails.StartDate < DateTime.Now.AddYears(-10))
            {
                Application.Current.MainPage.DisplayAlert("Warning", "Date selection missing.", "OK");
                return;
            }

            if (string.IsNullOrEmpty(appointmentDetails.CompanyId))
            {
                Application.Current.MainPage.DisplayAlert("Warning", "Location selection missing.", "OK");
                return;
            }

            // Save appointment
            SaveAppointment();
        }

        //--------------------------------------------------------
        async void SaveAppointment()
        {
            try
            {
                // Shows the busy panel; the finally block clears it once the background work
                // finishes or throws.
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    // The web call runs on a pool thread so the page stays responsive, and
                    // outError receives any error text.
                    bool success = WebRequests.AddUpdateBlock(appointmentDetails, ApptTimeSlotMinutes, out outError);

                    // Alerts, navigation and parent-page calls have to run on the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // An error containing "login:" in any letter case shows the message and
                        // returns to the root page, ahead of the success check.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (success)
                        {
                            // Sets the parent's date before reloading, so the reload shows the day
                            // of the saved block.
                            ParentPage.SetDateFromApptScreen(datePickerStart.Date.Value);
                            ParentPage.GetAppointmentData();

                            Navigation.PopAsync();
                        }
                        else if (outError != "")
                        {
                            // A failure with error text gets the slot-availability message, which
                            // also mentions the work schedule when the company uses work schedule
                            // hours.
                            Application.Current.MainPage.DisplayAlert("Problem Saving", "Could not book appointment. Verify the time slot is available" + (Settings.gCompanyRecord.UseWorkScheduleHours ? " and this employee is scheduled to work." : "."), "OK");
                        }
                        else
                        {
                            // Reached when the call failed and returned no error text.
                            Application.Current.MainPage.DisplayAlert("Problem Saving", "There was a problem saving this appointment.", "OK");
                        }
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        //--------------------------------------------------------
        void CloseTapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        //************************************************************
        void datePickerStart_SelectionChanged(object sender, EventArgs e)
        {
            // Keeps the button label in step with the picker, in the current culture's short date
            // format.
            btnDateStart.Text = datePickerStart.Date.Value.ToShortDateString();
        }

        //************************************************************
        void timePickerStart_SelectionChanged(object sender, EventArgs e)
        {
            // Adding the picked TimeSpan to today's date gives a DateTime that can be formatted as
            // a short time, such as 13:30 shown as "1:30 PM" in a US culture.
            DateTime dt = DateTime.Today.Add(timePickerStart.Time.Value);
            btnTimeStart.Text = dt.ToShortTimeString();
        }

        //************************************************************
        void timePickerEnd_SelectionChanged(object sender, EventArgs e)
        {
            DateTime dt = DateTime.Today.Add(timePickerEnd.Time.Value);
            btnTimeEnd.Text = dt.ToShortTimeString();
        }

        //************************************************************
        void btnDateStart_Clicked(object sender, EventArgs e)
        {
            // Opens the picker 500 ms after the tap; returning false makes the timer fire only
            // once.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                datePickerStart.ToggleCommand.Execute(null);
                
                return false;
            });
        }

        //************************************************************
        void btnTimeStart_Clicked(object sender, EventArgs e)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                // Same delayed, single-shot toggle, here for the start time picker.
                timePickerStart.ToggleCommand.Execute(null);

                return false;
            });
        }

        //************************************************************
        void btnTimeEnd_Clicked(object sender, EventArgs e)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
            {
                // Same delayed, single-shot toggle, here for the end time picker.
                timePickerEnd.ToggleCommand.Execute(null);

                return false;
            });
        }
    }
}
