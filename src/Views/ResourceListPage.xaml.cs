/*
 * Shows a searchable list of resource categories fetched through WebRequests, sorted by
 * description, and hands a chosen category back to the page that opened it. Each edit in the
 * search bar restarts a 500 ms timer, so only the last edit in a burst reloads the list, while the
 * search button reloads at once. Loading runs on a background task and posts its result to the
 * main thread. A login error shows an alert and returns to the root page.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResourceListPage:ContentPage
    {
        string EmployeeId = "";
        private AddAppointmentView ReturnPage;
        Type ReturnType;
        /// <summary>
        /// A new source replaces this one on every text change, and the old one is cancelled so its
        /// pending delay never runs its continuation.
        /// </summary>
        CancellationTokenSource throttleCts = new CancellationTokenSource();

        public ResourceListPage()
        {
            InitializeComponent();
            SetupResources(searchBar.Text);
        }

        public ResourceListPage(Type returnType, AddAppointmentView returnPage)
        {
            InitializeComponent();
            ReturnPage = returnPage;
             ReturnType = returnType;
            SetupResources(searchBar.Text);
        }
    
        private void CancelTapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }

        private async void SetupResources(string searchText)
        {
            try
            {
                // Setting the text here raises TextChanged with a null old value, which the
                // text-changed handler ignores, so no second load starts.
                if (searchBar.Text == null)
                {
                    searchBar.Text = "";
                }
                loadingPanel.IsBusy = true;
                // The web call runs off the UI thread, but the list is only queued to the main
                // thread, so the busy flag can clear before the list is assigned.
                await Task.Run(() =>
                {
                    string outError = "";
                    var resourceList = WebRequests.GetResourceList(searchText, out outError).OrderBy(item => item.Description);
                    Device.BeginInvokeOnMainThread(() =>
                        {
                            // The prefix is matched in any case, but Replace removes only the
                            // upper-case "LOGIN:".
                            if (outError.ToLower().Contains("login:"))
                            {
                                Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                                Application.Current.MainPage.Navigation.PopToRootAsync();
                            }

                            else if (resourceList.Count() > 0)
                            {
                                ListView.ItemsSource = resourceList;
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

        public void ReturnCategoryDetails(string rescatId, string name)
        {
            if (ReturnPage != null)
            {
                // A category is returned only when the opener is an AddAppointmentView; otherwise
                // this page stays open.
                if (ReturnType == typeof(AddAppointmentView))
                {
                    ReturnPage.SetResourceCategory(rescatId, name);
                    Navigation.PopAsync(); 
                }
            }
        }
    
        private void searchBar_SearchButtonPressed(object sender, EventArgs e)
        {
            SetupResources(searchBar.Text);
        }

        private void searchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // If the text changes again within 500 ms, the earlier delay is cancelled, and
            // OnlyOnRanToCompletion drops its continuation.
            Interlocked.Exchange(ref throttleCts, new CancellationTokenSource()).Cancel();
            Task.Delay(TimeSpan.FromMilliseconds(500), throttleCts.Token) // Wait
                .ContinueWith(delegate
                {
                    // Skips changes whose old value is null, such as the first empty-text
                    // assignment, and changes that leave the text the same.
                    if (e.OldTextValue != null)
                    {
                        if(e.OldTextValue != e.NewTextValue)
                           SetupResources((e.NewTextValue == null) ? "" : e.NewTextValue);
                    }

                }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()); // Execute on the UI thread.
        }

        private void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
          
                if (e.SelectedItem != null)
                {
                    if (ReturnPage != null)
                    {
                        ReturnCategoryDetails(((Models.ResourceCategoryRecord)e.SelectedItem).ApptResourceCatId,
                            ((Models.ResourceCategoryRecord)e.SelectedItem).Description);                        
                    }
                }

                // Clearing the selection lets the same row be chosen again; the null selection
                // this raises is ignored by the check above.
                ListView.SelectedItem = null;
        
        }
    }
}
