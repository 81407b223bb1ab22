/*
 * Lists one client's formulas from the server and opens ClientEditFormulaPage for a tapped
 * formula, or with no formula from the toolbar to add one. Setup runs in the constructor and again
 * from Refresh. It fetches on a worker thread, then sets the list on the main thread, leaving it
 * empty when no formula comes back. Each edit page gets this page so it can ask for a reload after
 * saving.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientFormulaListPage : ContentPage
    {
        string CustomerId;

        public ClientFormulaListPage(string customerId)
        {
            InitializeComponent();
            CustomerId = customerId;
            Setup();
        }

        /// <summary>
        /// Reloads the list; ClientEditFormulaPage calls it after a save.
        /// </summary>
        public void Refresh()
        {
            Setup();
        }

        async void Setup()
        {
            try
            {
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    var formulaList = WebRequests.GetClientFormulas(CustomerId, out outError);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A session error sends the app back to its root page instead of filling
                        // the list.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (formulaList.Count > 0)
                            ListView.ItemsSource = formulaList;
                        else
                            ListView.ItemsSource = null;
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
            {
                await Navigation.PushAsync(new ClientEditFormulaPage(this, CustomerId, (FormulaRecord)e.SelectedItem));
            }
            // Clearing the selection lets the same row be tapped again; the null selection this
            // fires is skipped above.
            ListView.SelectedItem = null;
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            // No record is passed, so the edit page starts a new formula for this client.
            await Navigation.PushAsync(new ClientEditFormulaPage(this, CustomerId));
        }
    }
}
