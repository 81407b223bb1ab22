/*
 * Code-behind for a menu page with two tap handlers: one opens an external site in the
 * system-preferred browser, the other logs off by clearing stored login details and popping back
 * to the navigation root.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainMenuPageMaster : ContentPage
    {
        public ListView ListView;

        public MainMenuPageMaster()
        {
            InitializeComponent();

          }

        private async void ViewFullSiteTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            await Browser.OpenAsync("https://www.fullsite.example", BrowserLaunchMode.SystemPreferred);
        }

        private async void LogoffTapGestureRecognizer_Tapped(object sender, System.EventArgs e)
        {
            // Login details are cleared before navigating, so they are gone even if the pop fails.
            Settings.ClearLoginDetails();
            await this.Navigation.PopToRootAsync();
        }
    }
}
