/*
 * The page edits one appointment record held in appointmentDetails, filled either from the record
 * passed to the constructor or from a fresh record tied to the current company and employee. The
 * tap handlers push list pages that receive this page instance, and the public Set methods write
 * each selection into both the record and its label. SaveTapped copies the start date, time,
 * minute counts and notes into the record, then checks required fields in a fixed order and shows
 * only the first one missing. Once every check passes, SaveAppointment sends the record on a
 * background thread, then refreshes the parent schedule and closes on success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelreTo.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddAppointmentView : ContentPage
	{
		/// <summary>
		/// The single record that every handler reads and the Set methods and SaveTapped change in
		/// place.
		/// </summary>
		CustomAppointment appointmentDetails;
		SchedulePage ParentPage;
        int ApptTimeSlotMinutes = 15;
        
		public AddAppointmentView (SchedulePage parentPage)
		{
			InitializeComponent ();
			ParentPage = parentPage;
			appointmentDetails = new CustomAppointment();
			// Prefilling employee and company from the global company record lets the EmployeeId
			// and CompanyId checks in SaveTapped pass unless those global values are empty.
			appointmentDetails.EmployeeId = Settings.gCompanyRecord.EmployeeId;
			appointmentDetails.CompanyId = Settings.gCompanyRecord.CompanyId;
        }

        public AddAppointmentView(SchedulePage parentPage, CustomAppointment appt, int apptTimeSlotMinutes)
        {
            InitializeComponent();
            ParentPage = parentPage;
            appointmentDetails = appt;
            ApptTimeSlotMinutes = apptTimeSlotMinutes;
            // Each minute control steps by the slot length, and initial minutes start at one slot;
            // with 30-minute slots it starts at 30 and moves 30, 60, 90. Delay and complete get
            // the step but no starting value here.
            numInitial.Step = apptTimeSlotMinutes;
            numInitial.Value = apptTimeSlotMinutes;
            numDelay.Step = apptTimeSlotMinutes;
            numComplete.Step = apptTimeSlotMinutes;
            if (appt != null)
			{
				lblEmployee.Text = appointmentDetails.EmployeeName;
				btnDateStart.Text = appointmentDetails.StartDate.ToShortDateString();
				datePickerStart.Date = appointmentDetails.StartDate;
				btnTimeStart.Text = appointmentDetails.StartDate.ToShortTimeString();
				timePickerStart.Time = appointmentDetails.StartDate.TimeOfDay;
				timePickerStart.MinuteStep = apptTimeSlotMinutes;
                

                // A non-empty detail id marks an appointment that already exists, so all of its
                // stored names, minute counts and notes are shown; otherwise only the employee and
                // the start date and time are filled in.
                if (!string.IsNullOrEmpty(appointmentDetails.ApptDetailId))
				{
					lblClient.Text = appointmentDetails.CustomerName;
					lblEmployee.Text = appointmentDetails.EmployeeName;
					lblService.Text = appointmentDetails.ServiceName;
					lblResource.Text = appointmentDetails.ResourceCatName1;
					lblApptType.Text = appointmentDetails.ApptTypeName;
					numInitial.Value = Settings.ConvertToIntSafe(appointmentDetails.Init);
					numDelay.Value = Settings.ConvertToIntSafe(appointmentDetails.Delay);
					numComplete.Value = Settings.ConvertToIntSafe(appointmentDetails.Comp);
					edtNotes.Text = appointmentDetails.Notes;
				}
            }

        }

        async void CancelTapped(object sender, EventArgs e)
		{
			await Navigation.PopAsync();
		}

		void SaveTapped(object sender, EventArgs e)
		{
            DateTime resultSelectedDate;
            DateTime sdate = datePickerStart.Date.Value;
            // The start is rebuilt as text from the picked date plus unpadded hours and minutes,
            // so 9 hours 5 minutes gives a "9:5:00" suffix. If parsing fails, resultSelectedDate
            // is DateTime.MinValue, which the ten-year check below reports as a missing date.
            DateTime.TryParse(sdate.ToString("yyyy-MM-dd ") + timePickerStart.Time.Value.Hours.ToString() + ":" + timePickerStart.Time.Value.Minutes.ToString() + ":00", out resultSelectedDate);
            appointmentDetails.StartDate = resultSelectedDate;
            // A null minute value is stored as "0". The record is updated before validation, so it
            // keeps these values even when a check fails.
            appointmentDetails.Init = numInitial.Value==null ? "0" : numInitial.Value.ToString();
			appointmentDetails.Delay = numDelay.Value==null ? "0" : numDelay.Value.ToString();
			appointmentDetails.Comp = numComplete.Value == null ? "0" : numComplete.Value.ToString();
			appointmentDetails.Notes = edtNotes.Text;
			// Only the first failing check shows an alert. Initial minutes must exceed 0.01, so 0
			// is rejected.
			if (numInitial.Value == null || numInitial.Value <= 0.01)
			{
				Application.Current.MainPage.DisplayAlert("Warning", "Initial minutes are required", "OK");
			}
			else if (string.IsNullOrEmpty(appointmentDetails.EmployeeId))
			{
				Application.Current.MainPage.DisplayAlert("Warning", "Employee selection missing", "OK");
			}
			else if (appointmentDetails.StartDate < DateTime.Now.AddYears(-10))
			{
				Application.Current.MainPage.DisplayAlert("Warning", "Date selection missing.", "OK");
			}
			else if (string.IsNullOrEmpty(appointmentDetails.CompanyId))
			{
				Application.Current.MainPage.DisplayAlert("Warning", "Location selection missing.", "OK");
			}
			else if (string.IsNullOrEmpty(appointmentDetails.CustomerId))
			{
				Application.Current.MainPage.DisplayAlert("Warning", "Client selection missing.", "OK");
			}
			else if (string.IsNullOrEmpty(appointmentDetails.ServiceId))
			{
				Application.Current.MainPage.DisplayAlert("Warning", "Service selection missing.", "OK");
			}
			else
			{
				// SaveAppointment is async void and not awaited, so SaveTapped returns before the
				// request finishes.
				SaveAppointment();
			}
		}

        private async void SaveAppointment()
        {
            try
            {
                // The busy panel is cleared in finally once Task.Run completes. That can happen
                // before the posted main-thread callback has run.
                loadingPanel.IsBusy = true;
                await Task.Run(delegate ()
                {
                    //Save the appointment here
                    string outError = "";
                    // The blocking web call runs on the thread pool and fills outError with any
                    // message it returns.
                    bool success = WebRequests.AddUpdateAppointment(appointmentDetails, out outError);
                    
                    // Alerts, navigation and control reads are posted back to the main thread
                    // because the request ran off it.
                    Device.BeginInvokeOnMainThread(delegate ()
                    {
                        // An error containing "login:" in any letter case is checked before
                        // success. Its text is shown with "LOGIN:" removed, and the whole
                        // navigation stack returns to the root page.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }
                        else if (success)
                        {
                            // The parent is told which date to show and reloads its data before
                            // this page pops, so the saved appointment is listed on return.
                            ParentPage.SetDateFromApptScreen((DateTime)datePickerStart.Date);
                            ParentPage.GetAppointmentData();

							Navigation.PopAsync();
                        }
                        else
                        {
                            // A failure that comes with a message is reported as a booking
                            // conflict. The alert mentions the work schedule only when the company
                            // uses work schedule hours.
                            if (outError != "")
                            {
                                string extra = Settings.gCompanyRecord.UseWorkScheduleHours ? " and this employee is scheduled to work." : ".";
                                Application.Current.MainPage.DisplayAlert("Problem Saving", "Could not book appointment. Verify the time slot is available" + extra, "OK");
                            }
                            else
                            {
                                Application.Current.MainPage.DisplayAlert("Problem Saving", "There was a problem saving this appointment.", "OK");
                            }
                        }
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        void EmployeeTapped(object sender, EventArgs e)
        {
			// When the company limits scheduling to a single employee, tapping does nothing and
			// the prefilled employee stays.
			if (!Settings.gCompanyRecord.SecScheduleSingleEmployee)
			{
				Navigation.PushAsync(new EmployeeListPage(typeof(AddAppointmentView), this));
			}
        }

        void ClientTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ClientListPage(typeof(AddAppointmentView), this));
        }

        void ServiceTapped(object sender, EventArgs e)
        {
            // The service list is given the currently selected employee id along with this page.
            Navigation.PushAsync(new ServiceListPage(typeof(AddAppointmentView), this, appointmentDetails.EmployeeId));
        }

        void ApptTypeTapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ApptTypeListPage(typeof(AddAppointmentView), this));
        }

        void ResourceTapped(object sender, EventArgs e)
        {
           
            Navigation.PushAsync(new ResourceListPage(typeof(AddAppointmentView), this));
        }

        public void SetEmployee(string employeeId, string employeeName)
		{
			appointmentDetails.EmployeeId = employeeId;
			appointmentDetails.EmployeeName = employeeName;
			lblEmployee.Text = employeeName;
        }

		public void SetClient(string customerId, string customerName)
		{
			appointmentDetails.CustomerId = customerId;
			appointmentDetails.CustomerName = customerName;
			lblClient.Text = customerName;
		}

		public void SetAppointmentType(string apptTypeId, string apptTypeName)
		{
			// An empty id means the optional selection was cleared, so the label falls back to "-
			// Optional -" and the stored name is emptied.
			appointmentDetails.ApptTypeId = apptTypeId;
			if (apptTypeId == "")
			{
				lblApptType.Text = "- Optional -";
				appointmentDetails.ApptTypeName = "";
			}
			else
			{
				lblApptType.Text = apptTypeName;
				appointmentDetails.ApptTypeName = apptTypeName;
			}
		}

		public void SetService(string serviceId, string serviceName, string init, string delay, string complete, string cat1id, string cat2id, string cat1name, string cat2name)
		{
			// Choosing a service replaces the minute counts and both resource categories with the
			// values passed in, overwriting any earlier manual edits or resource choice.
			appointmentDetails.ServiceId = serviceId;
			appointmentDetails.ServiceName = serviceName;
			appointmentDetails.Init = init;
			appointmentDetails.Delay = delay;
			appointmentDetails.Comp = complete;
            appointmentDetails.ResourceCatId1 = cat1id;
            appointmentDetails.ResourceCatName1 = cat1name;
			appointmentDetails.ResourceCatId2 = cat2id;
            appointmentDetails.ResourceCatName2 = cat2name;
			lblService.Text = serviceName;
            lblResource.Text = cat1name;
			numInitial.Value = Settings.ConvertToIntSafe(init);
			numDelay.Value = Settings.ConvertToIntSafe(delay);
			numComplete.Value = Settings.ConvertToIntSafe(complete);
        }

        public void SetResourceCategory(string rescatId, string resName)
        {
            // An empty id clears the first resource category in the same way as the appointment
            // type.
            appointmentDetails.ResourceCatId1 = rescatId;
            if (rescatId == "")
            {
                lblResource.Text = "- Optional -";
                appointmentDetails.ResourceCatName1 = "";
            }
            else
            {
                lblResource.Text = resName;
                appointmentDetails.ResourceCatName1 = resName;
            }
        }

        void datePickerStart_SelectionChanged(object sender, EventArgs e)
        {
            btnDateStart.Text = datePickerStart.Date.Value.ToShortDateString();
        }

		void timePickerStart_SelectionChanged(object sender, EventArgs e)
		{
			DateTime resultTime;
			// The picked time is added to today's date only so it can be formatted as a short time
			// string; the date part is ignored.
			resultTime = DateTime.Today.Add((TimeSpan)timePickerStart.Time);
			btnTimeStart.Text = resultTime.ToShortTimeString();
		}

        void btnDateStart_Clicked(object sender, EventArgs e)
		{
            // The picker toggle runs once after a 500 ms delay, because the callback returns
            // false.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
			{
				datePickerStart.ToggleCommand.Execute(null);
                return false; // True = Repeat again, False = Stop the timer
              
            });
            
		}

		void btnTimeStart_Clicked(object sender, EventArgs e)
		{
			Device.StartTimer(TimeSpan.FromMilliseconds(500), () =>
			{
				timePickerStart.ToggleCommand.Execute(null);
				return false; // True = Repeat again, False = Stop the timer

			});

		}
	}
}
