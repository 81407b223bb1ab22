/*
 * Checks a first start with no stored login: the app shows LoginPage inside a NavigationPage and
 * records the page name, and tapping Login with empty fields brings an alert.
 */
using Telerik.XamarinForms.Input;
using Xunit;
using static TelreTo.Tests.TestPhone;

namespace TelreTo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsLoginAndRefusesAnEmptyLogin()
        {
            StartFresh();
            LoginPage login = Page<LoginPage>();
            Assert.Equal("TelreTo.LoginPage", Settings.NavigationPageUri);
            Assert.IsType<Xamarin.Forms.NavigationPage>(Get(() => Xamarin.Forms.Application.Current.MainPage));

            RadButton button = Named<RadButton>(login, "buttonLogin");
            Assert.True(Get(() => button.IsEnabled));
            Click(button);

            WaitForAlert("Alert: Login information missing. Please fill out all required fields.");
            // The button must come back enabled after the refused attempt, so the user can retry.
            Assert.True(Phone.WaitFor(() => button.IsEnabled));
        }
    }
}
