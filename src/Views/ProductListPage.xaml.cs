/*
 * Shows a product list fetched by WebRequests.GetProductList on a background task, sorted by
 * Description and bound to ListView. A load runs on construction, when the search button is
 * pressed, and 500 ms after typing stops. The shared throttleCts makes each keystroke cancel the
 * previous pending delay. A login error shows an alert and pops to the root page, and selecting a
 * product opens ProductEditPage.
 */
using System;

using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SQLite;
using System.Threading;
using System.Threading.Tasks;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductListPage : ContentPage
    {
        /// <summary>
        /// Replaced on every keystroke so only the latest delay can complete.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();

        public ProductListPage()
        {
            InitializeComponent();

            NavigationPage.SetBackButtonTitle(this, "Back");

            SetupProducts(searchBar.Text);
        }

        private async void SetupProducts(string searchText)
        {
            try
            {

                if (searchBar.Text == null)
                {
                    // Setting Text from null fires TextChanged with a null OldTextValue, which the
                    // handler ignores, so no second load starts.
                    searchBar.Text = "";
                }

              
                loadingPanel.IsBusy = true;

                await Task.Run(() =>
                {


                    string outError = "";

                    // OrderBy is deferred, so the sort actually runs on the main thread at Count()
                    // and when the ListView enumerates.
                    var productList = WebRequests.GetProductList(searchText, out outError).OrderBy(item => item.Description);


                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Any casing of "login:" counts as a login error; the list is left
                        // untouched.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }

                        if (productList.Count() > 0)
                        {
                            ListView.ItemsSource = productList;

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

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
                await this.Navigation.PushAsync(new ProductEditPage((ProductRecord)e.SelectedItem));
            // Clearing the selection lets the same row be tapped again; the resulting null
            // selection event is ignored by the check above.
            ListView.SelectedItem = null;
        }

        void searchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            SetupProducts(searchBar.Text);
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // cancel previously queued task
            Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();

            // A cancelled delay does not run to completion, so OnlyOnRanToCompletion drops
            // superseded searches; the continuation runs on the UI context.
            Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token)
            .ContinueWith(delegate
            {
                if (e.OldTextValue != null && e.OldTextValue != e.NewTextValue)
                    SetupProducts(e.NewTextValue == null ? "" : e.NewTextValue);

            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
