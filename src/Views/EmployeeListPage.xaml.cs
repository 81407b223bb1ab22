/*
 * Shows a searchable list of employees, fetched by a web request filtered on the search text and
 * sorted by FirstLast. Search-bar typing is debounced by 500 ms, and a counter ensures only the
 * newest search updates the list and the busy indicator. Opened with an appointment or task page,
 * selecting an employee passes its id and name back to that page and pops. Opened with no return
 * page, selecting an employee opens its edit page.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TelreTo.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeListPage : ContentPage
    {
        /// <summary>
        /// Swapped for a new source on each keystroke; cancelling the old one stops that
        /// keystroke's pending search.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();
        /// <summary>
        /// Raised by each SetupEmployees call; a search whose number no longer matches is stale and
        /// is dropped.
        /// </summary>
        int searchCount = 0;
        AddAppointmentView ReturnPage;
        TaskEditPage TaskReturnPage;
        /// <summary>
        /// Picks which of the two return pages ReturnEmployeeDetails calls.
        /// </summary>
        Type ReturnType;

        public EmployeeListPage()
        {
            InitializeComponent();   
            // The bar text may still be null here; the original value is what gets searched.
            SetupEmployees(searchBar.Text);
        }

        public EmployeeListPage(Type returnType, AddAppointmentView returnPage)
        {
            InitializeComponent();
            ReturnPage = returnPage;
            ReturnType = returnType;
             SetupEmployees(searchBar.Text);
        }

        public EmployeeListPage(Type returnType, TaskEditPage returnPage)
        {
            InitializeComponent();
            TaskReturnPage = returnPage;
            ReturnType = returnType;
            SetupEmployees(searchBar.Text);

        }

        void CancelTapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void SetupEmployees(string searchText)
        {
            // Only the latest search fills the list and clears the busy indicator.
            int search = ++searchCount;
            try
            {
                // Setting null to "" raises TextChanged with a null old value, which
                // searchBar_TextChanged ignores, so it does not trigger a second load.
                if (searchBar.Text == null)
                {
                    searchBar.Text = "";
                }
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    // OrderBy is deferred, so sorting happens when the main-thread callback
                    // enumerates the sequence.
                    var employeeList = WebRequests.GetEmployeeListFiltered(searchText, out outError).OrderBy(employee => employee.FirstLast);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (search != searchCount)
                        {
                            return;
                        }
                        // The marker is matched in any case, but only the uppercase "LOGIN:"
                        // prefix is removed from the message.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }

                        if (employeeList.Count() > 0)
                        {
                            ListView.ItemsSource = employeeList;
                        }
                        else
                        {
                            // No results clears the list rather than leaving the previous search's
                            // items.
                            ListView.ItemsSource = null;
                        }
                    });
                });
            }
            finally
            {
                // Runs after the worker task finishes or throws, so the latest search always clears
                // the spinner; the list update may be queued and still pending then.
                if (search == searchCount)
                {
                    loadingPanel.IsBusy = false;
                }
            }
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                if (ReturnPage != null)
                {
                    ReturnEmployeeDetails(((EmployeeRecord)e.SelectedItem).EmployeeId, ((EmployeeRecord)e.SelectedItem).FirstLast);
                }
                else if (TaskReturnPage != null)
                {
                    ReturnEmployeeDetails(((EmployeeRecord)e.SelectedItem).EmployeeId, ((EmployeeRecord)e.SelectedItem).FirstLast);
                }
                else
                {
                    await Navigation.PushAsync(new EmployeeEditPage(((EmployeeRecord)e.SelectedItem)));
                }
            }
            // Clearing the selection lets the same row be tapped again; the resulting
            // null-selection event is skipped by the check above.
            ListView.SelectedItem = null;
        }

        public void ReturnEmployeeDetails(string employeeId, string name)
        {

            // A page opened with no return page does nothing here.
            if (ReturnPage != null || TaskReturnPage != null)
            {
                if (ReturnType == typeof(AddAppointmentView))
                {
                    ReturnPage.SetEmployee(employeeId, name);
                    Navigation.PopAsync();
                }
                else if (ReturnType == typeof(TaskEditPage))
                {
                    TaskReturnPage.SetEmployee(employeeId, name);
                    Navigation.PopAsync();
                }
            }
        }

        void searchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            SetupEmployees(searchBar.Text);
        }

        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // For example, typing "a" then "b" quickly cancels the delay for "a", so only "ab" is
            // searched, 500 ms after the last keystroke.
            Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
            // A cancelled delay skips the continuation because of OnlyOnRanToCompletion. The
            // continuation runs on the UI context because SetupEmployees touches controls.
            Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
            .ContinueWith(delegate
            {
                if(e.OldTextValue != null)
                {
                    if (e.OldTextValue != e.NewTextValue)
                    {
                        SetupEmployees((e.NewTextValue == null) ? "" : e.NewTextValue);
                    }
                }

            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, 
               TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
