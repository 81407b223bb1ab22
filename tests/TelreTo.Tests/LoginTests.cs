/*
 * Drives the login flow end to end against a local MobileDataServer that each test starts and
 * disposes. TestPhone starts the app fresh, types the login and waits for the menu. The tests then
 * check what the app stored in Settings, which push topics it subscribed and which validate
 * commands reached the server. A refused login leaves the app on LoginPage with an alert and
 * nothing stored, while a stored login is reused by the next Start.Run until log-off clears it.
 */
using System;
using System.Linq;
using Plugin.FirebasePushNotification;
using TelreTo.Host;
using TelreTo.Views;
using Xamarin.Forms;
using Xunit;
using static TelreTo.Tests.TestPhone;

namespace TelreTo.Tests
{
    public class LoginTests
    {
        [Fact]
        public void LoginReachesTheMenuStoresTheLoginAndSubscribesTheTopics()
        {
            using (var server = NewServer())
            {
                // The mixed case and trailing space are deliberate: the stored email below comes
                // back lower-cased and trimmed.
                LoginAs("Ann@Salon.example ", "ann-pass");

                // Stored login details are tenant id, email and password, in that order.
                Assert.Equal(new[] { "1001", "ann@salon.example", "ann-pass" }, Settings.GetLoginDetails());
                Assert.Equal("11", Settings.gCompanyRecord.EmployeeId);
                string[] topics = CrossFirebasePushNotification.Current.SubscribedTopics;
                // Each topic joins a fixed prefix to a value from the login; the server topic
                // carries this run's port, so it differs between runs.
                foreach (string topic in new[] { "SALONTENANTID1001", "SALONCOMPANYID1", "SALONEMPLOYEEID11", "CLOUDSERVERURL127.0.0.1:" + server.Port,
                    "SALONTENANTGUID4b9d0e6e-1001-4c5a-9f00-000000001001", "SALONEMPLOYEEGUID4b9d0e6e-0011-4c5a-9f00-000000000011" })
                {
                    Assert.Contains(topic, topics);
                }
            }
        }

        [Fact]
        public void RefusedLoginsEndInLoginPageAlerts()
        {
            // The unpaid server is disposed before the next one starts, and NewServer points
            // TELRETO_DIRECTORY_URL at the newest server, so each StartFresh talks to the server
            // of its own block.
            using (var unpaid = NewServer(paid: false))
            {
                StartFresh();
                EnterLogin("ann@salon.example", "ann-pass");
                WaitForAlert("Problem Logging In: Your billing has failed for over a week. Please update your payment method and make a payment to continue.");
            }
            using (var server = NewServer())
            {
                StartFresh();
                EnterLogin("ann@salon.example", "wrong");
                WaitForAlert("Information: Could not validate login. Please make sure your information is correct and you are connected to the internet.");

                // The second attempt reuses the same LoginPage without a restart, so a refusal
                // must leave the page ready for a retry.
                EnterLogin("cara@salon.example", "cara-pass");
                WaitForAlert("Problem Logging In: Your security settings do not allow you to login via the mobile app.");
                Assert.IsType<LoginPage>(Phone.CurrentPage);
                // Neither refused login may leave anything stored.
                Assert.Equal(new[] { "", "", "" }, Settings.GetLoginDetails());
            }
        }

        [Fact]
        public void StoredLoginLogsInAtTheNextStartAndLogOffClearsIt()
        {
            using (var server = NewServer())
            {
                LoginAs("ann@salon.example", "ann-pass");

                // A run without StartFresh keeps the database, so the stored login goes straight
                // to the menu; that start sends its own validate, making two in all.
                Start.Run();
                MainMenuNewTabs menu = Page<MainMenuNewTabs>();
                Assert.Equal(2, server.Commands.Count(c => c.StartsWith("validate")));

                Tap(Named<Label>(menu, "lblLogoff"));
                LoginPage login = Page<LoginPage>();
                Assert.Equal(new[] { "", "", "" }, Settings.GetLoginDetails());

                // After log-off, a restart must not refill the fields from the cleared login.
                Start.Run();
                login = Page<LoginPage>();
                Assert.Equal("", Named<Entry>(login, "edtUsername").Text);
                Assert.Equal("", Named<Entry>(login, "edtPassword").Text);
            }
        }

        [Fact]
        public void WrappedRequestAfterTwoHoursRevalidatesAndCarriesOn()
        {
            using (var server = NewServer())
            {
                MainMenuNewTabs menu = LoginAs("ann@salon.example", "ann-pass");
                // Three hours back puts the last refresh past the two-hour limit the test name
                // gives, so the next wrapped request revalidates first.
                Settings.gLastSecurityRefresh = DateTime.Now.AddHours(-3);

                Tap(Get(() => menu.FindByName<Image>("buttonClients")));
                ClientListPage clients = Page<ClientListPage>();
                Assert.True(Phone.WaitFor(() => Named<ListView>(clients, "ListView").ItemsSource != null));

                Assert.Contains("validate tenantid=1001", server.Commands);
                // The revalidation resets the refresh time to about now.
                Assert.True(Settings.gLastSecurityRefresh > DateTime.Now.AddMinutes(-1));
            }
        }
    }
}
