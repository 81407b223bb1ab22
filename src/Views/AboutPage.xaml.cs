/*
 * Code-behind for a Xamarin.Forms page whose constructor only loads its XAML-defined layout.
 */
using System.ComponentModel;
using Xamarin.Forms;
using TelreTo.ViewModels;

namespace TelreTo.Views
{
    [DesignTimeVisible(false)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            // Elements named in the XAML stay null until this call completes.
            InitializeComponent();
        }
    }
}
