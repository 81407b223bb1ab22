/*
 * Shows one employee's appointments and blocks at one location in a scheduler, for one day or a
 * week from a chosen date, and starts adding, editing and cancelling them. The constructor reads
 * the saved day count, then calls SetupOptions to fill the pickers and GetAppointmentData to fetch
 * the calendar. Each fetch runs on a worker thread and is applied on the main thread. The date,
 * employee, location and day count live in fields that the pickers, the date picker and the
 * Day/Week button change before reloading. The cancelRefresh flag is raised while code sets those
 * controls, so the handlers they fire start no extra loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.XamarinForms.Input;
using TelreTo.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : ContentPage
    {
        /// <summary>
        /// While true, the picker and date handlers only record the new value and do not reload.
        /// </summary>
        bool cancelRefresh;
        /// <summary>
        /// Starts at today. Both the date picker and SetDateFromApptScreen cut the value to
        /// midnight.
        /// </summary>
        DateTime SelectedDate = DateTime.Today;
        /// <summary>
        /// Either 1 or 7; btnDays_Clicked switches between them and saves the choice in the
        /// persisted settings.
        /// </summary>
        int CalendarDays = 1;
        /// <summary>
        /// Slot length handed to the add and edit views. It is 15 until a load returns calendar
        /// times, then the first entry's ApptTimeSlot.
        /// </summary>
        int ApptTimeSlot = 15;
        /// <summary>
        /// These start as the profile's values and change with the pickers; each load uses them as
        /// they stood when it began.
        /// </summary>
        string CompanyId = Settings.gCompanyRecord.CompanyId;
        string EmployeeId = Settings.gCompanyRecord.EmployeeId;
        string EmployeeName = Settings.gCompanyRecord.EmployeeName;
        /// <summary>
        /// The last loaded list, kept so a tapped phase can be swapped for its appointment's first
        /// phase.
        /// </summary>
        List<CustomAppointment> Appointments = new List<CustomAppointment>();

        public SchedulePage()
        {
            InitializeComponent();

            // The number of days shown is kept between visits.
            CalendarDays = new Database().GetPersistSettings().CalendarDays;
            // The button names the other mode: it reads Week while one day is shown.
            btnDays.Text = CalendarDays == 1 ? "Week" : "Day";

            // Setting datePicker.Date fires datePicker_SelectionChanged. The flag stops that
            // handler from loading, since GetAppointmentData is called once below.
            cancelRefresh = true;
            datePicker.Date = SelectedDate;
            btnDateStart.Text = SelectedDate.ToShortDateString();
            // A profile limited to a single employee's schedule cannot switch employee.
            pickerEmployee.IsEnabled = !Settings.gCompanyRecord.SecScheduleSingleEmployee;
            cancelRefresh = false;

            SetupOptions();
            GetAppointmentData();
        }

        /// <summary>
        /// Fills the employee and location pickers and selects the ones shown.
        /// </summary>
        async void SetupOptions()
        {
            await Task.Run(() =>
            {
                string outError = "";
                var options = WebRequests.GetAppointmentOptions(CompanyId, EmployeeId, out outError);

                Device.BeginInvokeOnMainThread(() =>
                {
                    if (outError.ToLower().Contains("login:"))
                    {
                        Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                        Application.Current.MainPage.Navigation.PopToRootAsync();
                        return;
                    }
                    // Without both lists the pickers keep what they already had.
                    if (options.Employees == null || options.Locations == null)
                        return;

                    // Setting ItemsSource and SelectedItem fires the SelectedIndexChanged
                    // handlers. Without the flag, those would reload, and the location handler
                    // would call SetupOptions again.
                    cancelRefresh = true;
                    pickerEmployee.ItemsSource = options.Employees;
                    // Both selections match by Gid. An employee or location missing from the new
                    // list leaves that picker with nothing selected.
                    pickerEmployee.SelectedItem = options.Employees.FirstOrDefault(item => item.Gid == EmployeeId);
                    pickerLocation.ItemsSource = options.Locations;
                    pickerLocation.SelectedItem = options.Locations.FirstOrDefault(item => item.Gid == CompanyId);
                    cancelRefresh = false;
                });
            });
        }

        /// <summary>
        /// Reloads the shown employee's appointments and blocks at the shown location for
        /// CalendarDays days from the chosen date, with the working hours as special slots.
        /// </summary>
        public async void GetAppointmentData()
        {
            try
            {
                loadingPanel.IsBusy = true;
                // Copies are taken before the worker starts, so a picker change during the request
                // cannot mix two selections in one request or in its special slots.
                DateTime firstDay = SelectedDate;
                int days = CalendarDays;
                string companyId = CompanyId;
                string employeeId = EmployeeId;

                await Task.Run(() =>
                {
                    string outError = "";
                    // The range is inclusive. For 7 days from a Monday, the end is
                    // firstDay.AddDays(6), the Sunday; for 1 day, both dates are the same.
                    var appointments = WebRequests.GetAppointments(companyId, employeeId, firstDay.ToString("yyyy-MM-dd"), firstDay.AddDays(days - 1).ToString("yyyy-MM-dd"), true, out outError);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }
                        // Any other error leaves the previously shown appointments in place.
                        if (outError != "")
                        {
                            DisplayAlert("Alert", outError, "OK");
                            return;
                        }

                        Appointments = appointments.Appointments.Select(ToCustomAppointment).ToList();
                        scheduler.AppointmentsSource = Appointments;

                        // Only the first calendar-time entry is used. When none returns, the slot
                        // length and special slots keep their earlier values.
                        if (appointments.Times.Count > 0)
                        {
                            ApptTimeSlot = appointments.Times[0].ApptTimeSlot;
                            // One working-hours slot per shown day, for example 7 slots for a
                            // week, each built for its own weekday.
                            scheduler.SpecialSlotsSource = Enumerable.Range(0, days).Select(day => WorkingHours(appointments.Times[0], firstDay.AddDays(day))).ToList();
                        }
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        /// <summary>
        /// Copies a server record into the scheduler's appointment type. Start and end are parsed
        /// with DateTime.Parse in the current culture, and the raw texts are kept as well. Caption
        /// fills both Title and ServiceName, MemberGid becomes CustomerId and Memberid becomes
        /// CustomerShort.
        /// </summary>
        static CustomAppointment ToCustomAppointment(ApptRecord record)
        {
            return new CustomAppointment()
            {
                StartDate = DateTime.Parse(record.ApptStartTime),
                EndDate = DateTime.Parse(record.ApptEndTime),
                Title = record.Caption,
                Date = record.Date,
                ApptStartTime = record.ApptStartTime,
                ApptEndTime = record.ApptEndTime,
                ApptDetailId = record.ApptDetailId,
                Block = record.Block,
                Init = record.Init,
                Delay = record.Delay,
                Comp = record.Comp,
                CustomerId = record.MemberGid,
                CustomerShort = record.Memberid,
                CustomerName = record.MemberName,
                EmployeeId = record.EmpGid,
                CompanyId = record.LocGid,
                ServiceId = record.ServiceGid,
                ServiceName = record.Caption,
                EmployeeName = record.EmpName,
                HomePhone = record.HomePhone,
                MobilePhone = record.MobilePhone,
                Email = record.Email,
                Notes = record.Notes,
                ResourceCatId1 = record.ResourceCatId1,
                ResourceCatName1 = record.ResourceCatName1,
                ResourceCatId2 = record.ResourceCatId2,
                ResourceCatName2 = record.ResourceCatName2,
                ApptTypeId = record.ApptTypeId,
                ApptTypeName = record.ApptTypeName,
                Phase = record.Phase
            };
        }

        /// <summary>
        /// The day's working hours: the employees' when the location shows scheduled hours, else the
        /// location's open to close. A day without hours is one 00:00 to 23:59 slot.
        /// </summary>
        static SpecialSlot WorkingHours(CalendarTime times, DateTime day)
        {
            // Both arrays follow DayOfWeek order with Sunday as 0, so a Wednesday (3) picks
            // WedStart and WedClose.
            string[] starts = { times.SunStart, times.MonStart, times.TueStart, times.WedStart, times.ThuStart, times.FriStart, times.SatStart };
            string[] closes = { times.SunClose, times.MonClose, times.TueClose, times.WedClose, times.ThuClose, times.FriClose, times.SatClose };
            // With UseEmployeeSchedule on, every weekday uses the same EmpOpenTime and
            // EmpCloseTime.
            string start = times.UseEmployeeSchedule ? times.EmpOpenTime : starts[(int)day.DayOfWeek];
            string close = times.UseEmployeeSchedule ? times.EmpCloseTime : closes[(int)day.DayOfWeek];

            TimeSpan open, shut;
            // For example, "09:00" and "17:30" give a slot from 09:00 to 17:30 of that day. An
            // empty or unparsable time, or an open not before close such as "18:00" to "09:00",
            // falls through to the whole-day slot.
            if (TimeSpan.TryParse(start, out open) && TimeSpan.TryParse(close, out shut) && open < shut)
            {
                return new SpecialSlot(day.Add(open), day.Add(shut));
            }
            return new SpecialSlot(day, day.AddHours(23).AddMinutes(59));
        }

        /// <summary>
        /// Moves the shown date without loading, because the flag stops the date picker's handler.
        /// A caller that wants the new day shown calls GetAppointmentData.
        /// </summary>
        public void SetDateFromApptScreen(DateTime date)
        {
            cancelRefresh = true;
            SelectedDate = date.Date;
            datePicker.Date = SelectedDate;
            btnDateStart.Text = SelectedDate.ToShortDateString();
            cancelRefresh = false;
        }

        void datePicker_SelectionChanged(object sender, EventArgs e)
        {
            // HasValue guards a cleared picker; a null date leaves the previous day shown.
            if (!cancelRefresh && datePicker.Date.HasValue)
            {
                SelectedDate = datePicker.Date.Value.Date;
                btnDateStart.Text = SelectedDate.ToShortDateString();
                GetAppointmentData();
            }
        }

        void btnDateStart_Clicked(object sender, EventArgs e)
        {
            // Opens the date picker after a 500 ms timer; returning false makes the timer fire
            // only once.
            Device.StartTimer(TimeSpan.FromMilliseconds(500), () => { datePicker.ToggleCommand.Execute(null); return false; });
        }

        void pickerEmployee_SelectedIndexChanged(object sender, EventArgs e)
        {
            // A selection that is not a SpinnerRecord, such as a cleared one, changes nothing.
            if (!cancelRefresh && pickerEmployee.SelectedItem is SpinnerRecord employee)
            {
                EmployeeId = employee.Gid;
                EmployeeName = employee.Description;
                GetAppointmentData();
            }
        }

        void pickerLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!cancelRefresh && pickerLocation.SelectedItem is SpinnerRecord location)
            {
                CompanyId = location.Gid;
                // The options are fetched for a location, so a new location refills the pickers as
                // well as the appointments.
                SetupOptions();
                GetAppointmentData();
            }
        }

        void btnDays_Clicked(object sender, EventArgs e)
        {
            // Switches between one day and seven, saves the choice for later visits and reloads.
            CalendarDays = CalendarDays == 1 ? 7 : 1;
            btnDays.Text = CalendarDays == 1 ? "Week" : "Day";
            new Database().UpdatePersistSettings(new PersistSettings(CalendarDays));
            GetAppointmentData();
        }

        /// <summary>
        /// A free slot: a new appointment or block there for the shown employee and location, as the
        /// profile allows.
        /// </summary>
        async void scheduler_SlotTapped(object sender, TimeSlotTapEventArgs e)
        {
            // The action sheet lists only what the profile allows; with neither right, the user is
            // warned and nothing opens.
            var choices = new List<string>();
            if (Settings.gCompanyRecord.SecScheduleCreateAppointments)
                choices.Add("Add Appointment");
            if (Settings.gCompanyRecord.SecScheduleCreateBlocks)
                choices.Add("Add Block");
            if (choices.Count == 0)
            {
                await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                return;
            }

            // Cancel, or dismissing the sheet, matches neither choice, so nothing opens.
            string choice = await DisplayActionSheet(e.StartTime.ToString("g"), "Cancel", null, choices.ToArray());
            // The new entry carries the tapped slot's times and the shown employee and location.
            var appt = new CustomAppointment()
            {
                StartDate = e.StartTime,
                EndDate = e.EndTime,
                EmployeeId = EmployeeId,
                EmployeeName = EmployeeName,
                CompanyId = CompanyId
            };
            if (choice == "Add Appointment")
                await Navigation.PushAsync(new AddAppointmentView(this, appt, ApptTimeSlot));
            else if (choice == "Add Block")
                await Navigation.PushAsync(new AddBlockView(this, appt, ApptTimeSlot));
        }

        /// <summary>
        /// An appointment or block: edit it or cancel it, as the profile allows.
        /// </summary>
        async void scheduler_AppointmentTapped(object sender, AppointmentTapEventArgs e)
        {
            CustomAppointment appt = e.Appointment as CustomAppointment;
            if (appt == null)
                return;
            // A completion phase stands for its appointment, which starts at its first phase.
            appt = Appointments.FirstOrDefault(item => item.ApptDetailId == appt.ApptDetailId && item.Phase == "1") ?? appt;
            // Block "A" marks a block; blocks have their own right and their own edit view.
            bool isBlock = appt.Block == "A";

            // Editing and cancelling share one right, checked separately for blocks and
            // appointments.
            if (isBlock ? !Settings.gCompanyRecord.SecScheduleEditDeleteBlocks : !Settings.gCompanyRecord.SecScheduleEditDeleteAppointments)
            {
                await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                return;
            }

            // The same Cancel Appointment option is offered for blocks.
            string choice = await DisplayActionSheet(appt.Title, "Cancel", null, "Edit", "Cancel Appointment");
            if (choice == "Edit")
            {
                if (isBlock)
                    await Navigation.PushAsync(new AddBlockView(this, appt, ApptTimeSlot));
                else
                    await Navigation.PushAsync(new AddAppointmentView(this, appt, ApptTimeSlot));
            }
            else if (choice == "Cancel Appointment")
            {
                CancelAppointment(appt);
            }
        }

        /// <summary>
        /// Cancels by ApptDetailId, converted with Settings.ConvertToIntSafe, and sends the
        /// profile's own EmployeeId rather than the picker's. After any result except a login error
        /// it reloads, so a failed cancel still refreshes the scheduler after its message is shown.
        /// </summary>
        async void CancelAppointment(CustomAppointment appt)
        {
            try
            {
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    bool cancelled = WebRequests.CancelAppointment(Settings.ConvertToIntSafe(appt.ApptDetailId), Settings.gCompanyRecord.EmployeeId, out outError);
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }
                        if (!cancelled)
                            DisplayAlert("Alert", outError, "OK");
                        GetAppointmentData();
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }
    }
}
