/*
 * Lists services sorted by description, fetched from the server by search text and, in picking
 * mode, an employee id. In picking mode a tap hands the chosen service to an AddAppointmentView.
 * Both constructors load the list at once. The search button reloads directly, while typing
 * reloads only after a 500 ms pause. Each load runs its request on a worker thread and fills the
 * list on the main thread, or empties it when nothing matches.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ServiceListPage : ContentPage
    {
        /// <summary>
        /// Cancelled and replaced on every keystroke by searchBar_TextChanged.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();
        AddAppointmentView ReturnPage;
        Type ReturnType;
        /// <summary>
        /// Stays empty unless picking mode supplies an employee; a null id is stored as empty.
        /// </summary>
        string EmployeeId = "";

        public ServiceListPage()
        {
            InitializeComponent();
            SetupServices(searchBar.Text);
        }

        /// <summary>
        /// Picking mode: the list holds the services that employeeId may do, and a tap hands the
        /// service back to returnPage.
        /// </summary>
        public ServiceListPage(Type returnType, AddAppointmentView returnPage, string employeeId)
        {
            InitializeComponent();
            ReturnPage = returnPage;
            ReturnType = returnType;
            EmployeeId = employeeId ?? "";
            SetupServices(searchBar.Text);
        }

        private async void SetupServices(string searchText)
        {
            try
            {
                // Changing the text from null to empty fires searchBar_TextChanged, but its
                // OldTextValue check skips a search for that change.
                if (searchBar.Text == null)
                {
                    searchBar.Text = "";
                }
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    // OrderBy is deferred, so the sort runs when Count() and the list view
                    // enumerate the sequence on the main thread.
                    var serviceList = WebRequests.GetServiceList(searchText, EmployeeId, out outError).OrderBy(item => item.Description);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }

                        if (serviceList.Count() > 0)
                        {
                            ListView.ItemsSource = serviceList;
                        }
                        else
                        {
                            ListView.ItemsSource = null;
                        }
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ServiceRecord service = e.SelectedItem as ServiceRecord;
            // Only picking mode with an AddAppointmentView return type hands the service back;
            // otherwise a tap just clears the selection.
            if (service != null && ReturnPage != null && ReturnType == typeof(AddAppointmentView))
            {
                // SetService receives the service's id, name, its Init, Delay and Complete values
                // and both resource categories; then this page closes.
                ReturnPage.SetService(service.InvMasterId, service.Description, service.Init, service.Delay, service.Complete, service.ResourceCat1Id, service.ResourceCat2Id, service.ResourceCat1Name, service.ResourceCat2Name);
                Navigation.PopAsync();
            }
            // Clearing the selection lets the same row be tapped again; the null SelectedItem this
            // fires is ignored above.
            ListView.SelectedItem = null;
        }

        void searchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            SetupServices(searchBar.Text);
        }

        void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Each keystroke cancels the previous wait, so only a 500 ms pause runs a search.
            Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
            // OnlyOnRanToCompletion skips delays that were cancelled, and the captured
            // synchronization context runs the search on the UI thread.
            Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
            .ContinueWith(delegate
            {
                // No search runs when the old text was null, as on the first empty text
                // SetupServices sets, or when the text did not change; a null new text searches
                // with an empty string.
                if (e.OldTextValue != null && e.OldTextValue != e.NewTextValue)
                    SetupServices(e.NewTextValue == null ? "" : e.NewTextValue);

            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
