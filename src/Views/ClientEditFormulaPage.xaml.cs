/*
 * Lets the user create a formula for a customer, or view an existing one read-only. The
 * two-argument constructor starts a blank record. The three-argument one, when given a non-null
 * record, fills and locks both editors and removes the first toolbar item. Saving checks the
 * input, then sends the trimmed text through WebRequests.AddClientFormula on a background task.
 * Back on the main thread, it either shows the returned error or refreshes the parent list page
 * and pops back to it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TelreTo.Models;
using TelreTo.ViewModels;

namespace TelreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ClientEditFormulaPage : ContentPage
	{
        /// <summary>
        /// Kept so that a successful save can call Refresh on the list page that opened this one.
        /// </summary>
        ClientFormulaListPage clientFormulaPage;

        FormulaRecord Formula;
        string CustomerId;

        public ClientEditFormulaPage(ClientFormulaListPage parentPage, string customerId)
		{
			InitializeComponent ();

            Formula = new FormulaRecord();
            CustomerId = customerId;

            clientFormulaPage = parentPage;
        }

        public ClientEditFormulaPage(ClientFormulaListPage parentPage, string customerId, FormulaRecord formula)
        {
            InitializeComponent();

            Formula = formula;
            CustomerId = customerId;

            clientFormulaPage = parentPage;

            if (Formula != null)
            {
                this.Title = "View Formula";

                edtDescription.Text = Formula.Description;
                edtFormula.Text = Formula.FormulaSpecs;
                // Removes the toolbar item at index 0 of the list declared in XAML; if that list
                // were empty, this call would throw.
                ToolbarItems.RemoveAt(0);

                edtFormula.IsReadOnly = true;
                edtDescription.IsReadOnly = true;
            }
        }

        async void Save_Clicked(object sender, EventArgs e)
        {
            // Only the empty string is rejected here; a null CustomerId passes this check.
            if (CustomerId == "")
            {
                await DisplayAlert("Warning", "Could not find client.", "OK");
                return;
            }

            if (edtDescription.Text == null || edtDescription.Text == "")
            {
                await DisplayAlert("Warning", "You must enter a description before saving.", "OK");
                return;
            }

            if (edtFormula.Text == null || edtFormula.Text == "")
            {
                await DisplayAlert("Warning", "You must enter a formula before saving.", "OK");
                return;
            }

            try
            {
                loadingPanel.IsBusy = true;

                await Task.Run(() =>
                {
                    string outError = "";

                    // outError is filled by the call; an empty or whitespace-only result is
                    // treated as success below.
                    WebRequests.AddClientFormula(out outError, CustomerId, edtDescription.Text.Trim(), edtFormula.Text.Trim());

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // A message containing "login:" in any letter case sends the user to the
                        // root page, but Replace is case-sensitive, so only an upper-case "LOGIN:"
                        // is removed from the text shown.
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Application.Current.MainPage.Navigation.PopToRootAsync();
                            return;
                        }

                        if (outError.Trim() != "")
                        {
                            DisplayAlert("Alert", outError, "OK");
                        }
                        else
                        {
                            clientFormulaPage.Refresh();
                            Navigation.PopAsync();
                        }

                    });
                });
            }
            finally
            {
                // Runs as soon as the background task ends, which may be before the main-thread
                // callback queued inside it has run.
                loadingPanel.IsBusy = false;
            }
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
    }
}
