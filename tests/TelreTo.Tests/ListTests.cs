/*
 * Checks the list pages reached from the main menu after logging in as the same account:
 * employees, services, products, tasks and work hours, each test inside its own using block over
 * NewServer. A test waits with Phone.WaitFor until the list holds the expected items, then
 * searches, opens a detail page or adds an entry and checks the fields it shows. The task test
 * also uses the employee list as a picker for the new task, and the work-hours test moves the
 * list's start with the date picker.
 */
using System;
using System.Linq;
using TelreTo.Views;
using Xamarin.Forms;
using Xunit;
using static TelreTo.Tests.TestPhone;

namespace TelreTo.Tests
{
    public class ListTests
    {
        /// <summary>
        /// Clicks the named Button on the menu page and returns the page of type T that it opens;
        /// every list here comes this way except work hours, which the menu opens from an Image.
        /// </summary>
        static T OpenFromDrawer<T>(MainMenuNewTabs menu, string button) where T : ContentPage
        {
            Click(Named<Button>(menu, button));
            return Page<T>();
        }

        [Fact]
        public void EmployeeSearchAndDetail()
        {
            using (var server = NewServer())
            {
                var employees = OpenFromDrawer<EmployeeListPage>(LoginAs("ann@salon.example", "ann-pass"), "btnEmployees");
                // Four employees must load first, so the search below starts from the full list.
                Assert.True(Phone.WaitFor(() => Items<EmployeeRecord>(employees).Length == 4));

                // A slower earlier search answered while a newer one runs fills nothing and leaves the page busy.
                SearchAnsweredOutOfTurn(server, employees, "employeelistfiltered", "dan", "cole", () => Items<EmployeeRecord>(employees).Length != 4);
                // Only the newer "cole" search may fill the list.
                Assert.True(Phone.WaitFor(() => Items<EmployeeRecord>(employees).Select(e => e.FirstLast).SequenceEqual(new[] { "Ben Cole" })));

                // EmployeeId "12" is expected to be Ben Cole, as the title check shows.
                Pick<EmployeeRecord>(employees, e => e.EmployeeId == "12");
                EmployeeEditPage detail = Page<EmployeeEditPage>();
                Assert.Equal("Ben Cole", Get(() => detail.Title));
                Assert.Equal("40 Oak Ave", Get(() => Named<Entry>(detail, "edtAddress1").Text));
                // Employee details are view-only: the address entry must be read-only.
                Assert.True(Get(() => Named<Entry>(detail, "edtAddress1").IsReadOnly));
            }
        }

        [Fact]
        public void ServicesAreThoseTheEmployeeIsQualifiedFor()
        {
            using (NewServer())
            {
                var services = OpenFromDrawer<ServiceListPage>(LoginAs("ann@salon.example", "ann-pass"), "btnServices");
                Assert.True(Phone.WaitFor(() => Items<ServiceRecord>(services).Length > 0));
                // Exactly these three, in this order.
                Assert.Equal(new[] { "Blow Dry", "Color", "Haircut" }, Items<ServiceRecord>(services).Select(s => s.Description));
                // Index 1 is Color; its price is compared with 120 formatted as currency in the
                // current culture, so the check holds whatever currency symbol the machine uses.
                Assert.Equal(120d.ToString("C"), Items<ServiceRecord>(services)[1].Price);
            }
        }

        [Fact]
        public void ProductSearchAndDetail()
        {
            using (NewServer())
            {
                var products = OpenFromDrawer<ProductListPage>(LoginAs("ann@salon.example", "ann-pass"), "btnProducts");
                Assert.True(Phone.WaitFor(() => Items<ProductRecord>(products).Length == 3));
                // Typing "sham" alone must narrow the three products to one.
                Do(() => products.FindByName<SearchBar>("searchBar").Text = "sham");
                Assert.True(Phone.WaitFor(() => Items<ProductRecord>(products).Select(p => p.Description).SequenceEqual(new[] { "Shampoo" })));

                Pick<ProductRecord>(products, p => p.Description == "Shampoo");
                ProductEditPage detail = Page<ProductEditPage>();
                Assert.Equal("SH01", Get(() => Named<Entry>(detail, "edtProductId").Text));
                // The detail shows the price as a plain two-decimal number, unlike the currency
                // text of the service list.
                Assert.Equal("18.00", Get(() => Named<Entry>(detail, "edtPrice").Text));
            }
        }

        [Fact]
        public void AddingATask()
        {
            using (NewServer())
            {
                var tasks = OpenFromDrawer<TaskListPage>(LoginAs("ann@salon.example", "ann-pass"), "btnTasks");
                Assert.True(Phone.WaitFor(() => Items<TaskRecord>(tasks).Select(t => t.TaskName).SequenceEqual(new[] { "Order color stock" })));

                Toolbar(tasks, "Add");
                TaskEditPage add = Page<TaskEditPage>();
                Toolbar(add, "Save");
                // Saving with nothing entered is refused with this warning.
                WaitForAlert("Warning: Could not add new task");

                // The employee button opens the employee list as a picker: choosing Ann Lee must
                // return to the same add page with her name on the button.
                Click(Named<Button>(add, "buttonEmployee"));
                EmployeeListPage employees = Page<EmployeeListPage>();
                Assert.True(Phone.WaitFor(() => Items<EmployeeRecord>(employees).Length == 4));
                Pick<EmployeeRecord>(employees, e => e.FirstLast == "Ann Lee");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == add));
                Assert.Equal("Ann Lee", Get(() => Named<Button>(add, "buttonEmployee").Text));
                Do(() =>
                {
                    add.FindByName<Entry>("edtName").Text = "Restock towels";
                    add.FindByName<Entry>("edtDetails").Text = "Two packs";
                });
                Toolbar(add, "Save");
                // Success is reported by alert before the task list shows the new task.
                WaitForAlert("Success: Your task has been added.");
                Assert.True(Phone.WaitFor(() => Phone.CurrentPage == tasks && Items<TaskRecord>(tasks).Any(t => t.TaskName == "Restock towels")));

                Pick<TaskRecord>(tasks, t => t.TaskName == "Restock towels");
                TaskEditPage view = Page<TaskEditPage>();
                Assert.Equal("Two packs", Get(() => Named<Entry>(view, "edtDetails").Text));
                // An existing task opens with its details and no toolbar items, so it has no Save.
                Assert.Empty(Get(() => view.ToolbarItems));
            }
        }

        [Fact]
        public void WorkHoursFromTheChosenDate()
        {
            using (NewServer())
            {
                MainMenuNewTabs menu = LoginAs("ann@salon.example", "ann-pass");
                Tap(Named<Image>(menu, "buttonWorkHours"));
                WorkHoursPage hours = Page<WorkHoursPage>();
                // By default 14 entries are expected, the first dated today.
                Assert.True(Phone.WaitFor(() => Items<WorkRecord>(hours).Length == 14 && Items<WorkRecord>(hours)[0].WorkDate == DateTime.Today));

                DateTime from = DateTime.Today.AddDays(2);
                // Setting the picker's Date is expected to reload the list from that date; the
                // first WorkDate must equal exactly two days after today at midnight, since
                // DateTime.Today carries no time of day and the comparison is exact.
                Do(() => hours.FindByName<Telerik.XamarinForms.Input.RadDatePicker>("dtpDate").Date = from);
                Assert.True(Phone.WaitFor(() => Items<WorkRecord>(hours).FirstOrDefault()?.WorkDate == from));
                WorkRecord[] entries = Items<WorkRecord>(hours);
                Assert.Equal("Work", entries[0].WorkTypeDescription);
                Assert.Equal("Vacation", entries[1].WorkTypeDescription);
                // The first entry's Description must start with its date in short form followed by
                // a space.
                Assert.StartsWith(from.ToShortDateString() + " ", entries[0].Description);
            }
        }
    }
}
