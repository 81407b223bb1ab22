/*
 * Signs a user in, either automatically from saved credentials when the page is built or when the
 * login button is pressed. PerformLogin checks the fields, sends a validate command on a
 * background thread and passes the response back to the main thread. ContinueLogin then reads the
 * response through Settings, requires exactly one company record, subscribes to push notification
 * topics and opens the main menu. The button is disabled while a login is running and re-enabled
 * when it finishes.
 */
using Plugin.FirebasePushNotification;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Company records parsed from the last validation response; the login only proceeds when
        /// it holds exactly one.
        /// </summary>
        List<CompanyRecord> DataItems;

        public LoginPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            // Saved credentials are loaded before the check below, so a stored login starts at
            // once; otherwise the button is enabled for manual entry.
            SetupLoginInfo();

            if (edtUsername.Text != "" && edtPassword.Text != "")
            {
                PerformLogin();
            }
            else
            {
                buttonLogin.IsEnabled = true;
            }

        }

        private void buttonLogin_Clicked(object sender, EventArgs e)
        {
            PerformLogin();
        }

        private void SetupLoginInfo()
        {
            string[] sLoginDetails = Settings.GetLoginDetails();
            // Only a three-element result is used, with index 0 ignored here; any other length
            // leaves both fields as they are.
            if (sLoginDetails.Length == 3)
            {
                edtUsername.Text = sLoginDetails[1];
                edtPassword.Text = sLoginDetails[2];
            }
 
        }

        private async void PerformLogin()
        {
            // Disabled first so repeated taps cannot start overlapping requests; the empty-field
            // path and the completion callback turn it back on.
            buttonLogin.IsEnabled = false;

            if (edtUsername.Text == "" || edtPassword.Text == "")
            {
                await DisplayAlert("Alert", "Login information missing. Please fill out all required fields.", "OK");
                buttonLogin.IsEnabled = true;
                return;
            }
            loadingPanel.IsBusy = true;

            // The request runs on a thread-pool thread so the UI stays responsive while waiting.
            await Task.Run(delegate ()
           {
               string responseString = "";
               bool bError = false;

               string sCommand = "";

               // A false result skips the request entirely and is reported the same way as a
               // failed request.
               if ( Settings.GetProperAPIUrl(edtUsername.Text.ToLower().Trim(), edtPassword.Text.Trim()) )
               {
                   // Both values are URL-encoded before being placed in the XML command; the
                   // username is lowercased and trimmed and the password only trimmed, matching
                   // the forms passed to StoreValidationData later.
                   sCommand = "<root><command>validate</command><username>" + System.Web.HttpUtility.UrlEncode(edtUsername.Text.ToLower().Trim()) + "</username><password>" + System.Web.HttpUtility.UrlEncode(edtPassword.Text.Trim()) + "</password></root>";
                   try
                    {
                        responseString = Settings.GetResponseData(sCommand, false);
                    }
                    catch
                    {
                        bError = true;
                    }
               }
               else
               {
                   bError = true;
               }

                // UI changes must happen on the main thread, so the result is handed back through
                // BeginInvokeOnMainThread.
                Device.BeginInvokeOnMainThread(async () =>
               {
                   loadingPanel.IsBusy = false;
                   try
                   {
                       if (bError == false && responseString != "")
                       {
                           await ContinueLogin(responseString);
                       }
                       else
                       {
                           await DisplayAlert("Information", "Could not validate login. Please make sure your information is correct and you are connected to the internet.", "OK");
                       }
                   }
                   catch (Exception e)
                   {
                       await DisplayAlert("Information", "Error validating login. " + e.Message, "OK");
                   }
                   finally
                   {
                       // Runs whether ContinueLogin succeeds, shows an alert or throws.
                       buttonLogin.IsEnabled = true;
                   }
               });
           });
        }

        private async Task ContinueLogin(string sMessage)
        {
            // A non-empty error text in the response is shown and nothing is stored.
            if (Settings.GetError(sMessage) != "")
            {
                await DisplayAlert("Alert", Settings.GetError(sMessage), "OK");
            }
            else
            {
                DataItems = Settings.StoreValidationCompanies(sMessage);

                string sExtraMessage = "";

                // Zero or several records both end in "Invalid Login".
                if (DataItems.Count == 1)
                {
                    sExtraMessage = DataItems[0].ErrorMessage;
                    // If the record carries its own ErrorMessage, StoreValidationData is skipped
                    // and that message is shown; otherwise the out message from
                    // StoreValidationData is shown when it returns false.
                    if (sExtraMessage == "" && Settings.StoreValidationData(DataItems[0], edtUsername.Text.ToLower().Trim(), edtPassword.Text.Trim(), out sExtraMessage))
                    {
                        edtPassword.Text = "";

                        //  GET NOTIFICATIONS 
                        CrossFirebasePushNotification.Current.Subscribe("SALONTENANTID" + Settings.gCompanyRecord.TenantId);
                        // Topic names are a fixed prefix plus an identifier from
                        // Settings.gCompanyRecord, for example a tenant id of 42 gives
                        // "SALONTENANTID42".
                        CrossFirebasePushNotification.Current.Subscribe("SALONCOMPANYID" + Settings.gCompanyRecord.CompanyId);
                        CrossFirebasePushNotification.Current.Subscribe("SALONEMPLOYEEID" + Settings.gCompanyRecord.EmployeeId);
                        CrossFirebasePushNotification.Current.Subscribe("CLOUDSERVERURL" + Settings.gServerUrl.ToLower());

                        // GUID topics are only subscribed when the GUID is non-empty.
                        if (Settings.gCompanyRecord.TenantGuid != "")
                        {
                            CrossFirebasePushNotification.Current.Subscribe("SALONTENANTGUID" + Settings.gCompanyRecord.TenantGuid);
                        }
                        if (Settings.gCompanyRecord.CompanyGuid != "")
                        {
                            CrossFirebasePushNotification.Current.Subscribe("SALONCOMPANYGUID" + Settings.gCompanyRecord.CompanyGuid);
                        }
                        if (Settings.gCompanyRecord.EmployeeGuid != "")
                        {
                            CrossFirebasePushNotification.Current.Subscribe("SALONEMPLOYEEGUID" + Settings.gCompanyRecord.EmployeeGuid);
                        }

                        await Navigation.PushAsync(new Views.MainMenuNewTabs());
                    }
                    else
                    {
                        await DisplayAlert("Problem Logging In", sExtraMessage, "OK");
                    }
                }
                else
                {
                    await DisplayAlert("Problem Logging In", "Invalid Login", "OK");
                }
            }
        }
    }
}
