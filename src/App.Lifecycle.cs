/*
 * Starts the app on the page chosen by the menu id, then on start and on resume stores the text
 * form of the topmost navigation page in Settings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TelreTo;


namespace TelreTo
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();

            this.SetMainPageById((int)EntityId.Menu);
        }

        protected override void OnStart()
        {
            // Count - 1 picks the last, most recently pushed page on the stack.
            Settings.NavigationPageUri = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1].ToString();
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
            Settings.NavigationPageUri = Application.Current.MainPage.Navigation.NavigationStack[Application.Current.MainPage.Navigation.NavigationStack.Count - 1].ToString();
        }
    }
}
