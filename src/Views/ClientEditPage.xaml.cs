/*
 * Edits a client's contact details, or adds a client when built without a record, and saves them
 * to the server. The constructor shows or hides the address, phone and button sections from the
 * profile's security flags, then fills the entries. Save_Clicked writes the entries back into the
 * same ClientRecord and sends it on a worker thread. On success it reloads the ClientListPage that
 * opened this page and closes. The notes and formulas buttons open their list pages for the
 * client's CustomerId when the profile allows.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientEditPage : ContentPage
    {
        ClientListPage ParentPage;
        ClientRecord ClientInfo;

        /// <summary>
        /// Add mode: a fresh ClientRecord has an empty CustomerId, so the notes and formula buttons
        /// stay hidden until the client exists.
        /// </summary>
        public ClientEditPage(ClientListPage parentPage) : this(parentPage, new ClientRecord())
        {
            Title = "Add Client";
        }

        public ClientEditPage(ClientListPage parentPage, ClientRecord client)
        {
            InitializeComponent();
            ParentPage = parentPage;
            ClientInfo = client;

            layoutAddress.IsVisible = Settings.gCompanyRecord.SecClientAddress;
            layoutPhones.IsVisible = Settings.gCompanyRecord.SecClientPhoneNumbers;
            // Notes and formulas belong to a saved client, so a new one has no buttons yet.
            layoutButtons.IsVisible = ClientInfo.CustomerId.Trim() != "";

            edtFirstName.Text = ClientInfo.FirstName;
            edtLastName.Text = ClientInfo.LastName;
            edtAddress1.Text = ClientInfo.Address1;
            edtAddress2.Text = ClientInfo.Address2;
            edtCity.Text = ClientInfo.City;
            edtState.Text = ClientInfo.State;
            edtPostal.Text = ClientInfo.Postal;
            edtHomePhone.Text = ClientInfo.HomePhone;
            edtCellPhone.Text = ClientInfo.CellPhone;
            edtEmail.Text = ClientInfo.Email;
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            // The entries are written into the record that was passed in, so that object holds the
            // edited values whether or not the save succeeds.
            ClientInfo.FirstName = edtFirstName.Text;
            ClientInfo.LastName = edtLastName.Text;
            ClientInfo.Address1 = edtAddress1.Text;
            ClientInfo.Address2 = edtAddress2.Text;
            ClientInfo.City = edtCity.Text;
            ClientInfo.State = edtState.Text;
            ClientInfo.Postal = edtPostal.Text;
            ClientInfo.HomePhone = edtHomePhone.Text;
            ClientInfo.CellPhone = edtCellPhone.Text;
            ClientInfo.Email = edtEmail.Text;

            try
            {
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError = "";
                    bool success = WebRequests.AddEditClientInfo(out outError, ClientInfo);

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Any casing of "login:" marks a session error. Its text, with "LOGIN:"
                        // removed, goes to the main page, and navigation returns to the root.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else if (success)
                        {
                            // The list reloads before this page closes, so the saved client shows
                            // on return.
                            ParentPage.Refresh();
                            Navigation.PopAsync();
                        }
                        else
                        {
                            // A failure that comes back without a message gets a fixed text.
                            DisplayAlert("Alert", outError != "" ? outError : "Could not save client.", "OK");
                        }
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        async void btnNotes_Clicked(object sender, EventArgs e)
        {
            // Each button checks its own access flag when tapped, not when the page is built.
            if (Settings.gCompanyRecord.SecClientNotesAccess)
                await Navigation.PushAsync(new ClientNotesListPage(ClientInfo.CustomerId));
            else
                await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
        }

        async void btnFormulas_Clicked(object sender, EventArgs e)
        {
            if (Settings.gCompanyRecord.SecFormulaListAccess)
                await Navigation.PushAsync(new ClientFormulaListPage(ClientInfo.CustomerId));
            else
                await DisplayAlert("Warning", "You do not have access to this feature.", "OK");
        }
    }
}
