/*
 * Exercises the schedule page as Ann and as Ben, whose profile is narrower: opening it from the
 * menu, switching views and locations, booking from a tapped slot, adding and editing blocks,
 * editing and cancelling appointments, and hitting profile limits. The helpers open the schedule
 * and wait for the RadScheduler to get its appointments, read the shown appointments sorted by
 * start, and send slot and appointment taps. A tap that raises an action sheet needs its answer
 * queued on the Phone first, and each pick on a list page waits until the form is showing again.
 */
using System;
using System.Linq;
using Telerik.XamarinForms.Input;
using TelreTo.Models;
using TelreTo.Views;
using Xamarin.Forms;
using Xunit;
using static TelreTo.Tests.TestPhone;

namespace TelreTo.Tests
{
    public class ScheduleTests
    {
        static SchedulePage OpenSchedule(string email, string password)
        {
            MainMenuNewTabs menu = LoginAs(email, password);
            Tap(Named<Image>(menu, "buttonAppts"));
            SchedulePage schedule = Page<SchedulePage>();
            // The scheduler fills after the page appears, so tests read it only once
            // AppointmentsSource is set.
            Assert.True(Phone.WaitFor(() => Named<RadScheduler>(schedule, "scheduler").AppointmentsSource != null));
            return schedule;
        }

        static CustomAppointment[] Shown(SchedulePage schedule) =>
            Get(() => Named<RadScheduler>(schedule, "scheduler").AppointmentsSource?.Cast<CustomAppointment>().OrderBy(a => a.StartDate).ToArray() ?? new CustomAppointment[0]);

        static SpecialSlot[] Slots(SchedulePage schedule) =>
            Get(() => Named<RadScheduler>(schedule, "scheduler").SpecialSlotsSource?.Cast<SpecialSlot>().ToArray() ?? new SpecialSlot[0]);

        /// <summary>
        /// Taps a free slot, answers the action sheet and returns the page it opens.
        /// </summary>
        static T TapSlot<T>(SchedulePage schedule, DateTime start, int minutes, string choice) where T : ContentPage
        {
            // The answer is queued before the tap because the tap raises the action sheet that
            // uses it.
            Phone.QueueAnswer(choice);
            Do(() => Named<RadScheduler>(schedule, "scheduler").SendSlotTapped(start, start.AddMinutes(minutes)));
            return Page<T>();
        }

        static void TapAppointment(SchedulePage schedule, string id, string choice)
        {
            // A null choice means no sheet is expected, as when the profile refuses the tap before
            // any choice.
            if (choice != null)
                Phone.QueueAnswer(choice);
            Do(() => Named<RadScheduler>(schedule, "scheduler").SendAppointmentTapped(Shown(schedule).First(a => a.ApptDetailId == id)));
        }

        static AddAppointmentView PickClientAndService(AddAppointmentView add, string client, string service)
        {
            Tap(Named<Label>(add, "lblClient"));
            Pick<ClientRecord>(Page<ClientListPage>(), c => c.FirstLast == client);
            // Each pick leaves the list page; waiting for the form again keeps the next tap from
            // landing on the list page.
            Assert.True(Phone.WaitFor(() => Phone.CurrentPage == add));
            Tap(Named<Label>(add, "lblService"));
            Pick<ServiceRecord>(Page<ServiceListPage>(), s => s.Description == service);
            Assert.True(Phone.WaitFor(() => Phone.CurrentPage == add));
            return add;
        }

        [Fact]
        public void ScheduleShowsTheDayAndKeepsTheWeekView()
        {
            using (NewServer())
            {
                SchedulePage schedule = OpenSchedule("ann@salon.example", "ann-pass");
                // The four entries are the two phases of 5001, then 5002 and the block 6001.
                Assert.True(Phone.WaitFor(() => Shown(schedule).Length == 4));
                DateTime today = DateTime.Today;
                Assert.Equal(new[] { "5001/1 10:00-10:30", "5001/2 11:00-11:15", "5002/1 12:00-12:30", "6001/1 13:00-14:00" },
                    Shown(schedule).Select(a => a.ApptDetailId + "/" + a.Phase + " " + a.StartDate.ToString("HH:mm") + "-" + a.EndDate.ToString("HH:mm")));
                Assert.Equal("A", Shown(schedule)[3].Block);
                Assert.Equal("Maria Gomez", Shown(schedule)[0].CustomerName);

                // Ann's scheduled hours, as the location shows scheduled hours.
                int[] hours = today.DayOfWeek == DayOfWeek.Sunday ? new[] { 10, 16 } : today.DayOfWeek == DayOfWeek.Saturday ? new[] { 9, 15 } : new[] { 9, 17 };
                SpecialSlot slot = Assert.Single(Slots(schedule));
                Assert.Equal(today.AddHours(hours[0]), slot.StartDate);
                Assert.Equal(today.AddHours(hours[1]), slot.EndDate);
                var selector = Get(() => (WorkHoursStyleSelector)Named<RadScheduler>(schedule, "scheduler").SpecialSlotStyleSelector);
                // A working-hours slot takes the selector's WorkStyle.
                Assert.Same(selector.WorkStyle, selector.SelectStyle(slot));

                Toolbar(schedule, "Week");
                // The week view shows one slot per day and one appointment beyond today's four.
                Assert.True(Phone.WaitFor(() => Slots(schedule).Length == 7 && Shown(schedule).Length == 5));
                // The chosen view is stored as seven calendar days, which is why the page reopened
                // below comes back in week view.
                Assert.Equal(7, new Database().GetPersistSettings().CalendarDays);

                Do(() => schedule.Navigation.PopAsync());
                Tap(Named<Image>(Page<MainMenuNewTabs>(), "buttonAppts"));
                SchedulePage again = Page<SchedulePage>();
                Assert.True(Phone.WaitFor(() => Slots(again).Length == 7 && Shown(again).Length == 5));

                // Another location lists its own employees.
                Choose(again, "pickerLocation", "Uptown");
                // The employee list reloads for the new location; the test waits for Dan before
                // choosing him, or Choose would find no such item.
                Assert.True(Phone.WaitFor(() => Get(() => Named<Picker>(again, "pickerEmployee").ItemsSource.Cast<SpinnerRecord>().Any(e => e.Description == "Dan Ford"))));
                Choose(again, "pickerEmployee", "Dan Ford");
                Assert.True(Phone.WaitFor(() => Shown(again).Length == 1 && Shown(again)[0].ApptDetailId == "5005"));
                Assert.Equal(today.AddHours(14), Shown(again)[0].StartDate);
            }
        }

        [Fact]
        public void BookFromASlotThenARefusedDoubleBooking()
        {
            using (var server = NewServer())
            {
                SchedulePage schedule = OpenSchedule("ann@salon.example", "ann-pass");
                // Tomorrow at 14:00 is clear of today's seeded appointments.
                DateTime slot = DateTime.Today.AddDays(1).AddHours(14);

                var add = PickClientAndService(TapSlot<AddAppointmentView>(schedule, slot, 15, "Add Appointment"), "Maria Gomez", "Haircut");
                // Picking the service sets the initial duration to 30, not the 15 minutes of the
                // tapped slot.
                Assert.Equal("30", Get(() => Named<RadNumericInput>(add, "numInitial").Value.ToString()));
                Toolbar(add, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == schedule && Shown(schedule).Any(a => a.StartDate == slot)));
                CustomAppointment booked = Shown(schedule).First(a => a.StartDate == slot);
                Assert.Equal("Haircut", booked.Title);
                // The booking length comes from the service, not from the tapped slot.
                Assert.Equal(slot.AddMinutes(30), booked.EndDate);
                // After saving, the schedule shows the booked day.
                Assert.Equal(slot.Date.ToShortDateString(), Get(() => Named<Button>(schedule, "btnDateStart").Text));

                add = PickClientAndService(TapSlot<AddAppointmentView>(schedule, slot, 15, "Add Appointment"), "John Smith", "Blow Dry");
                Toolbar(add, "Save");
                // The server refuses a second booking in the same slot for the same employee, and
                // nothing new is shown.
                WaitForAlert("Problem Saving: Could not book appointment. Verify the time slot is available and this employee is scheduled to work.");
                Assert.Single(Shown(schedule), a => a.StartDate == slot);
            }
        }

        [Fact]
        public void AddABlock()
        {
            using (NewServer())
            {
                SchedulePage schedule = OpenSchedule("ann@salon.example", "ann-pass");
                DateTime slot = DateTime.Today.AddDays(1).AddHours(15);
                // Choosing Add Block opens AddBlockView instead of the appointment form.
                AddBlockView block = TapSlot<AddBlockView>(schedule, slot, 15, "Add Block");
                Toolbar(block, "Save");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == schedule && Shown(schedule).Any(a => a.StartDate == slot)));
                CustomAppointment shown = Shown(schedule).First(a => a.StartDate == slot);
                Assert.Equal("A", shown.Block);
                // A block without notes shows Blocked Time and keeps the tapped 15 minutes.
                Assert.Equal("Blocked Time", shown.Title);
                Assert.Equal(slot.AddMinutes(15), shown.EndDate);

                TapAppointment(schedule, shown.ApptDetailId, "Edit");
                AddBlockView edit = Page<AddBlockView>();
                Do(() => edit.FindByName<RadEntry>("edtNotes").Text = "Team meeting");
                Toolbar(edit, "Save");
                // Once the block is saved, its notes become the title it shows.
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == schedule && Shown(schedule).Any(a => a.ApptDetailId == shown.ApptDetailId && a.Title == "Team meeting")));
            }
        }

        [Fact]
        public void EditAnAppointmentsNotesAndCancelOne()
        {
            using (var server = NewServer())
            {
                SchedulePage schedule = OpenSchedule("ann@salon.example", "ann-pass");
                Assert.True(Phone.WaitFor(() => Shown(schedule).Length == 4));

                TapAppointment(schedule, "5002", "Edit");
                AddAppointmentView edit = Page<AddAppointmentView>();
                Assert.Equal("John Smith", Get(() => Named<Label>(edit, "lblClient").Text));
                Assert.Equal("Haircut", Get(() => Named<Label>(edit, "lblService").Text));
                Do(() => edit.FindByName<Editor>("edtNotes").Text = "Bring a photo");
                Toolbar(edit, "Save");
                // The wait covers both the return to the schedule and the reload with the new
                // notes.
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == schedule && Shown(schedule).Any(a => a.ApptDetailId == "5002" && a.Notes == "Bring a photo")));
                // Editing the notes must not move the appointment.
                Assert.Equal(DateTime.Today.AddHours(12), Shown(schedule).First(a => a.ApptDetailId == "5002").StartDate);

                TapAppointment(schedule, "5001", "Cancel Appointment");
                // Cancelling 5001 removes both of its phases, leaving 5002 and the block.
                Assert.True(Phone.WaitFor(() => Shown(schedule).Length == 2 && !Shown(schedule).Any(a => a.ApptDetailId == "5001")));

                // Cancelled at the front desk while this phone still shows it: the refusal is told.
                server.Handle("<root><tenantid>1001</tenantid><username>ben@salon.example</username><password>ben-pass</password>" +
                    "<command>deleteappointment</command><param1>5002</param1><param2>12</param2></root>", "127.0.0.1", "");
                // The phone still lists 5002, so this cancel reaches a server that no longer has
                // it.
                TapAppointment(schedule, "5002", "Cancel Appointment");
                WaitForAlert("Alert: Could not find appointment 5002.");
            }
        }

        [Fact]
        public void PickingAResourceAndAnAppointmentTypeIntoTheBooking()
        {
            using (NewServer())
            {
                SchedulePage schedule = OpenSchedule("ann@salon.example", "ann-pass");
                // Tomorrow at 15:00 is a free slot.
                var add = TapSlot<AddAppointmentView>(schedule, DateTime.Today.AddDays(1).AddHours(15), 15, "Add Appointment");

                Tap(Named<Label>(add, "lblResource"));
                Pick<Models.ResourceCategoryRecord>(Page<ResourceListPage>(), r => r.Description == "Shampoo Sink");
                // The label takes the picked resource's description.
                Assert.True(Phone.WaitFor(() => Named<Label>(add, "lblResource").Text == "Shampoo Sink"));

                Tap(Named<Label>(add, "lblApptType"));
                Pick<Models.ApptTypeRecord>(Page<ApptTypeListPage>(), t => t.Description == "VIP");
                Assert.True(Phone.WaitFor(() => Named<Label>(add, "lblApptType").Text == "VIP"));

                Tap(Named<Label>(add, "lblApptType"));
                Pick<Models.ApptTypeRecord>(Page<ApptTypeListPage>(), t => t.Description == "- Clear Selection -");
                // Clear Selection empties the type and puts the placeholder text back.
                Assert.True(Phone.WaitFor(() => Named<Label>(add, "lblApptType").Text == "- Optional -"));
            }
        }

        [Fact]
        public void ProfileLimitsOnTheSchedule()
        {
            using (NewServer())
            {
                SchedulePage schedule = OpenSchedule("ben@salon.example", "ben-pass");
                // Ben may not switch employees, so the picker is disabled and one appointment is
                // shown.
                Assert.False(Get(() => Named<Picker>(schedule, "pickerEmployee").IsEnabled));
                Assert.True(Phone.WaitFor(() => Shown(schedule).Length == 1));
                // No answer is queued because the profile check is expected to alert before any
                // action sheet.
                TapAppointment(schedule, "5003", null);
                WaitForAlert("Warning: You do not have access to this feature.");
                // The refusal keeps the schedule open.
                Assert.Same(schedule, Phone.CurrentPage);
            }
        }
    }
}
