/*
 * Gives the About screen its title and a command that opens the product's website in the device
 * browser.
 */
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TelreTo.ViewModels
{
    public class AboutViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
            OpenWebCommand = new Command(async () => await Browser.OpenAsync("https://www.booking-cloud.example"));
        }

        public string Title { get; set; }
        public ICommand OpenWebCommand { get; }
    }
}
