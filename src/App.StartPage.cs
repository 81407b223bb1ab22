using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// Menu starts at LoginPage inside a NavigationPage: LoginPage pushes the menu, and every
        /// log-off pops back to it.
        /// </summary>
        public void SetMainPageById(int id)
        {
            if (id == (int)EntityId.Menu)
            {
                MainPage = new NavigationPage(new LoginPage());
            }
        }
    }
}
