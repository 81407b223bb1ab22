/*
 * Shows a searchable list of client records, fetched by a web request and sorted by FirstLast, and
 * routes a tapped client to one of two places. Each search runs off the UI thread. A counter makes
 * sure only the newest search updates the list and the busy indicator. Typing is debounced by
 * swapping a cancellation token on each text change. If the page was opened with an
 * AddAppointmentView, a tapped client's id and name are handed back to it and the page pops;
 * otherwise ClientEditPage opens for that client.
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
    public partial class ClientListPage : ContentPage
    {
        private AddAppointmentView ReturnPage;
        /// <summary>
        /// A null value means the page was opened on its own: CancelTapped then clears the search
        /// instead of popping, and ReturnClientDetails does nothing.
        /// </summary>
        private Type ReturnType = null;
        private CancellationTokenSource throttleCts = new CancellationTokenSource();
        /// <summary>
        /// Each SetupClients call takes the next number. If call 1 finishes after call 2 has
        /// started, call 1 sees 1 != 2 and drops its result.
        /// </summary>
        private int searchCount = 0;

        public ClientListPage()
        {
            InitializeComponent();
            SetupClients(searchBar.Text);
        }

        public ClientListPage(Type returnType, AddAppointmentView returnPage)
        {
            InitializeComponent();

            ReturnPage = returnPage;
            ReturnType = returnType;
            SetupClients(searchBar.Text);
        }

        private async void SetupClients(string searchText)
        {
            // Only the latest search fills the list and clears the busy indicator.
            int search = ++searchCount;
            try
            {
                if (searchBar.Text == null)
                    searchBar.Text = "";

                loadingPanel.IsBusy = true;

                await Task.Run(() =>
                {
                    /*Server Call*/
                    string outError = string.Empty;
                    // GetClientListFiltered runs here, so outError is set before the main-thread
                    // callback reads it. The sort is deferred, so Count() and ItemsSource each
                    // enumerate and sort again.
                    var clientList = from client in WebRequests.GetClientListFiltered(searchText, out outError) orderby client.FirstLast select client;
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (search != searchCount)
                            return;
                        // The "login:" check ignores case, but Replace strips only the uppercase
                        // "LOGIN:" before the alert shows and the app returns to the root page.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (clientList.Count() > 0)
                            ListView.ItemsSource = clientList;
                        else
                            ListView.ItemsSource = null;
                    });
                });
            }
            finally
            {
                // Only the newest search clears the indicator, so an older one finishing first
                // cannot hide the spinner while a newer search is still pending.
                if (search == searchCount)
                    loadingPanel.IsBusy = false;
            }
        }

        async void ListView_ItemSelected(object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                if (ReturnPage != null)
                {
                    ReturnClientDetails(((ClientRecord)e.SelectedItem).CustomerId, ((ClientRecord)e.SelectedItem).FirstLast);
                }
                else
                {
                    await this.Navigation.PushAsync(new ClientEditPage(this, (ClientRecord)e.SelectedItem));
                }

            }
            // Clearing the selection lets the same row be tapped again; this raises the handler
            // once more with null, which the check above skips.
            ListView.SelectedItem = null;
        }

        public void ReturnClientDetails(string customerId, string name)
        {
            if (ReturnPage != null && ReturnType == typeof(AddAppointmentView))
            {
                ReturnPage.SetClient(customerId, name);
                this.Navigation.PopAsync();
            }
        }

        /// <summary>
        /// Reruns the search with the bar's current text.
        /// </summary>
        public void Refresh()
        {
            SetupClients(searchBar.Text);
        }

        void searchBar_SearchButtonPressed(object sender, System.EventArgs e)
        {
            SetupClients(searchBar.Text);
        }

        /// <summary>
        /// Every text change cancels the pending 500 ms delay, so a search runs only after 500 ms
        /// without typing, on the UI context.
        /// </summary>
        void searchBar_TextChanged(object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            // Get the current token, swap it out for a new one, and cancel the old token.
            // We use an interlocked exchange to be thread-safe for when this event is
            // raised concurrently.
            Interlocked.Exchange(ref this.throttleCts, new CancellationTokenSource()).Cancel();

            // Run a delayed task to process the search. We only process the item source update
            // when the task completes - but if the task gets cancelled this continuation won't fire.
            Task.Delay(TimeSpan.FromMilliseconds(500), this.throttleCts.Token).ContinueWith(
                (d) =>
                {
                    // Skips the search when the old text is null or the text did not actually
                    // change.
                    if (e.OldTextValue != null && e.OldTextValue != e.NewTextValue)
                        SetupClients(e.NewTextValue == null ? "" : e.NewTextValue);
                },
                CancellationToken.None,
                TaskContinuationOptions.OnlyOnRanToCompletion,
                TaskScheduler.FromCurrentSynchronizationContext());


        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await this.Navigation.PushAsync(new ClientEditPage(this));
        }

        void CancelTapped(object sender, EventArgs e)
        {
            // With a return type set, cancel leaves the page; otherwise clearing the text raises
            // TextChanged and a debounced search.
            if (ReturnType != null)
                Navigation.PopAsync();
            else
                searchBar.Text = "";
        }
    }
}
