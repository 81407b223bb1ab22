/*
 * Handles the app's side menu: when a menu item is selected, the flyout closes and the item's
 * numeric Id picks a destination page. Most destinations are gated by a permission flag on
 * Settings.gCompanyRecord and show a warning alert instead when it is not true. Other items log
 * out or open a website. The selection is always cleared at the end so the same item can be chosen
 * again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPage : MasterDetailPage
    {
        public MainMenuPage()
        {
            // Loads the XAML; it must run before MasterPage or any other named element is used.
            InitializeComponent();

            // Sets the back-button title that pages pushed from this page show for returning here.
            NavigationPage.SetBackButtonTitle(this, "Back");
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Closes the menu flyout before any navigation or alert.
            IsPresented = false;

            var item = e.SelectedItem as MainMenuPageMasterMenuItem;
            // A null selection comes from the reset at the end of this method, which raises this
            // event again; returning here keeps that second call from doing anything.
            if (item == null)
                return;

            // Ids 2 and 3 open without a permission check; an Id outside 0 to 9 does nothing
            // except clear the selection.
            if (item.Id == 0)
            {
                if (Settings.gCompanyRecord.SecAppointments == true)
                {
                    await Navigation.PushAsync(new SchedulePage());
                }
                else
                {
                    await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                }
            }
            else if (item.Id == 1)
            {
                if (Settings.gCompanyRecord.SecClientListAccess == true)
                {
                    await Navigation.PushAsync(new ClientListPage());
                }
                else
                {
                    await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                }
            }
            else if (item.Id == 2) //reports
            {
                await Navigation.PushAsync(new ReportListPage());
            }
            else if (item.Id == 3) //work hours
            {
                await Navigation.PushAsync(new WorkHoursPage());
            }
            else if (item.Id == 4)
            {
                if (Settings.gCompanyRecord.SecRetailListAccess == true)
                {
                    await Navigation.PushAsync(new ProductListPage());
                }
                else
                {
                    await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                }
            }
            else if (item.Id == 5)
            {
                if (Settings.gCompanyRecord.SecServiceListAccess == true)
                {
                    await Navigation.PushAsync(new ServiceListPage());
                }
                else
                {
                    await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                }
            }
            else if (item.Id == 6)
            {
                if (Settings.gCompanyRecord.SecEmployeeListAccess == true)
                {
                    await Navigation.PushAsync(new EmployeeListPage());
                }
                else
                {
                    await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                }
            }
            else if (item.Id == 7)
            {
                if (Settings.gCompanyRecord.SecTaskListAccess == true)
                {
                    await Navigation.PushAsync(new TaskListPage());
                }
                else
                {
                    await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
                }
            }
            else if (item.Id == 8)
            {
                // Login details are cleared before popping so the root page does not see the old
                // login.
                Settings.ClearLoginDetails();
                await Navigation.PopToRootAsync();
            }
            else if (item.Id == 9)
            {
                // Opens the site in the device browser, leaving the app's navigation stack
                // unchanged.
                await Browser.OpenAsync("https://www.booking-cloud.example");
            }

            // Without this reset the item stays selected, and tapping it again would not raise
            // ItemSelected.
            MasterPage.ListView.SelectedItem = null;
        }
    }
}
