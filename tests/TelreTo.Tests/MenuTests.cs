/*
 * Checks the main menu after login: the today grid on MainMenuNewTabs, and how each menu layout
 * either opens a page or refuses it with an access alert, depending on the user's profile. Each
 * test starts its own server and logs in through TestPhone.LoginAs, and every read and tap runs on
 * the main thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.XamarinForms.DataGrid;
using Telerik.XamarinForms.Primitives;
using TelreTo.Views;
using Xamarin.Forms;
using Xunit;
using static TelreTo.Tests.TestPhone;

namespace TelreTo.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TodaysGridHoldsTheEmployeesPhaseOneAppointmentsAndNoBlock()
        {
            using (NewServer())
            {
                MainMenuNewTabs menu = LoginAs("ann@salon.example", "ann-pass");
                RadDataGrid grid = Named<RadDataGrid>(menu, "grid");
                // The grid fills after the page appears, so the test polls until ItemsSource is
                // set.
                Assert.True(Phone.WaitFor(() => grid.ItemsSource != null));

                var rows = Get(() => grid.ItemsSource.Cast<ApptRecord>().ToList());
                // Only phase-one appointments are listed; the schedule for the same login also
                // holds a phase-two entry and a block, which this grid leaves out.
                Assert.Equal(new[] { "5001", "5002" }, rows.Select(r => r.ApptDetailId));
                Assert.All(rows, r => Assert.Equal("1", r.Phase));
                // The expected text is built with ToShortTimeString so it follows the culture the
                // test runs under.
                Assert.Equal(DateTime.Today.AddHours(10).ToShortTimeString(), rows[0].ApptStartTime);
                Assert.Equal("Maria Gomez", rows[0].MemberName);
            }
        }

        [Fact]
        public void MenuOpensPagesOrRefusesWhatTheProfileLacks()
        {
            using (NewServer())
            {
                MainMenuNewTabs menu = LoginAs("ben@salon.example", "ben-pass");
                RadSideDrawer drawer = Named<RadSideDrawer>(menu, "drawer");
                // Ben's profile shows the Tasks button but lacks employees, which the drawer tap
                // below must refuse.
                Assert.True(Get(() => Named<Button>(menu, "btnTasks").IsVisible));

                Tap(Named<Image>(menu, "btnHamburger"));
                Assert.True(Get(() => drawer.IsOpen));
                Click(Named<Button>(menu, "btnEmployees"));
                WaitForAlert("Warning: You do not have access to this feature.");
                // The refusal also closes the drawer and keeps the menu as the current page.
                Assert.False(Get(() => drawer.IsOpen));
                Assert.IsType<MainMenuNewTabs>(Phone.CurrentPage);

                Click(Named<Button>(menu, "btnProducts"));
                Page<ProductListPage>();

                // The same menu in its other layouts, opened after login.
                foreach (Func<ContentPage> layout in new Func<ContentPage>[] { () => new MainMenuNew(), () => new MainMenuPageDetail() })
                {
                    // Counting the alerts first lets the check below require exactly one new alert
                    // per layout.
                    int alerts = Phone.Alerts.Length;
                    ContentPage page = Get(layout);
                    // Each layout page is pushed on the menu's own navigation, so it works as it
                    // would after login.
                    Do(() => menu.Navigation.PushAsync(page));
                    Assert.True(Phone.WaitFor(() => Phone.CurrentPage == page));
                    Tap(Named<Image>(page, "buttonEmployees"));
                    Assert.True(Phone.WaitFor(() => Phone.Alerts.Length == alerts + 1));
                    Tap(Named<Image>(page, "buttonWorkHours"));
                    Page<WorkHoursPage>();
                }
            }
        }
    }
}
