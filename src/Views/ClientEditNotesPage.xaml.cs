/*
 * Lets the user add a note for a client, or view an existing note read-only when one is passed in.
 * Save checks that a client id is set and the text is not empty, then sends the trimmed note
 * through WebRequests.AddClientNote on a background task. Back on the main thread it picks one of
 * three outcomes: a login error returns the app to the root page, any other error is shown as an
 * alert, and success refreshes the parent list page and closes this one.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientEditNotesPage : ContentPage
    {
        /// <summary>
        /// Stays null only when the second constructor is given a null note, which leaves the page
        /// editable.
        /// </summary>
        ClientNoteRecord Note;
        ClientNotesListPage clientNotesPage;
        string CustomerId;
        public ClientEditNotesPage(ClientNotesListPage parentPage,string customerId)
        {
            InitializeComponent();
            Note = new ClientNoteRecord();
            CustomerId = customerId;
            clientNotesPage = parentPage;
        }

        public ClientEditNotesPage(ClientNotesListPage parentPage, string customerId, ClientNoteRecord note)
        {
            InitializeComponent();
            Note = note;
            CustomerId = customerId;
            clientNotesPage = parentPage;

            if (Note != null)
            {
                Title = "View Notes";
                edtNotes.Text = Note.Notes;
                // Drops the first toolbar item declared in the XAML and locks the editor, so an
                // existing note is only shown.
                ToolbarItems.RemoveAt(0);
                edtNotes.IsReadOnly = true;

            }
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            if (CustomerId == "")
            {
                await DisplayAlert("Warning", "Could not find client.", "OK");
                return;
            }

            // Only null or empty text is rejected; the text is trimmed later, when it is sent.
            if (edtNotes.Text == null || edtNotes.Text == "")
            {
                await DisplayAlert("Warning", "You must enter a note before saving.", "OK");
                return;
            }
            try
            {
                loadingPanel.IsBusy = true;

                await Task.Run(() =>
                {
                    string outError = "";
                    // The web call blocks, so it runs off the UI thread; an empty outError counts
                    // as success below.
                    WebRequests.AddClientNote(out outError, CustomerId, edtNotes.Text.Trim());

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // The check ignores case, so any error containing "login:" sends the user
                        // back to the root page.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (outError.Trim() != "")
                            await DisplayAlert("Alert", outError, "OK");
                        else
                        {
                            // Reloads the parent list before leaving, so the new note appears
                            // there.
                            clientNotesPage.Refresh();
                            Navigation.PopAsync();
                        }
                    });
                });
            }
            finally
            {
                // Runs once the background task ends, which can be before the main-thread callback
                // it posted has run.
                loadingPanel.IsBusy = false;
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
