/*
 * Lists one client's notes from the server and opens ClientEditNotesPage on a tapped note, or from
 * the toolbar to write a new one. Setup runs at construction and on each Refresh. It fetches on a
 * worker thread and fills the list on the main thread, leaving it empty when no notes return.
 * Passing this page to the editor lets it reload the list after a save.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientNotesListPage : ContentPage
    {
        string CustomerId;

        public ClientNotesListPage(string customerId)
        {
            InitializeComponent();
            CustomerId = customerId;
            Setup();
        }

        /// <summary>
        /// Reloads the list; ClientEditNotesPage calls it after a save.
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
                    var noteList = WebRequests.GetClientNotes(CustomerId, out outError);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A login error returns to the root page rather than showing a list.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (noteList.Count > 0)
                            ListView.ItemsSource = noteList;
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
                await Navigation.PushAsync(new ClientEditNotesPage(this, CustomerId, (ClientNoteRecord)e.SelectedItem));
            }
            // Resetting the selection allows tapping the same note twice; the resulting null
            // selection is ignored.
            ListView.SelectedItem = null;
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new ClientEditNotesPage(this, CustomerId));
        }
    }
}
