/*
 * Fetches appointment types on a background thread, sorts them by description and shows them in a
 * list. Choosing an item hands its id and description back to the page that opened this one, then
 * navigates back. The constructor that takes the return type and page records the caller. A login
 * error instead shows an alert and pops to the root page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.Input;

using TelreTo.ViewModels;
using TelreTo.Models;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ApptTypeListPage : ContentPage
    {
        /// <summary>
        /// Set only by the two-argument constructor; without it, selections do nothing.
        /// </summary>
        AddAppointmentView ReturnPage;
        Type ReturnType;
        string EmployeeId = "";

        public ApptTypeListPage()
        {
            InitializeComponent();

            SetupApptTypes();
        }

        public ApptTypeListPage(Type returnType, AddAppointmentView returnPage)
        {
            InitializeComponent();

            this.ReturnPage = returnPage;
            this.ReturnType = returnType;

            SetupApptTypes();
        }

        /// <summary>
        /// Declared async void, so the constructors start it without awaiting it.
        /// </summary>
        async void SetupApptTypes()
        {
            try
            {
                loadingPanel.IsBusy = true;
                await Task.Run(() =>
                {
                    string outError;

                    // OrderBy is deferred, so the sort runs when Count() or the list binding
                    // enumerates the sequence.
                    var apptTypeList = WebRequests.GetAppointmentTypes(out outError).OrderBy(item => item.Description);

                    // The Task.Run body runs off the UI thread, so the alert, navigation and list
                    // binding are posted back to the main thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if(outError.ToLower().Contains("login:"))
                        {
                            Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                            Xamarin.Forms.Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else
                        {
                            if (apptTypeList.Count() > 0)
                            {
                                ListView.ItemsSource = apptTypeList;
                            }
                            else
                            {
                                // An empty result clears the list rather than binding an empty
                                // sequence.
                                ListView.ItemsSource = null;
                            }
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
            if (e.SelectedItem != null && ReturnPage != null)
            {
                ReturnApptTypeDetails((e.SelectedItem as ApptTypeRecord).ApptTypeId, (e.SelectedItem as ApptTypeRecord).Description);
            }

            // Clearing the selection lets the same item be chosen again. The ItemSelected event
            // this re-raises carries null, which the check above ignores.
            ListView.SelectedItem = null;
        }

        public void ReturnApptTypeDetails(string apptTypeId, string name)
        {
            // The return happens only when the caller was registered as an AddAppointmentView.
            if (ReturnPage != null && ReturnType == typeof(AddAppointmentView))
            {
                ReturnPage.SetAppointmentType(apptTypeId, name);
                this.Navigation.PopAsync();
            }
        }


    }
}
