using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulePage : ContentPage
    {
        DateTime SelectedDate = DateTime.Today;

        public SchedulePage()
        {
            InitializeComponent();
        }

        public void SetDateFromApptScreen(DateTime date)
        {
            SelectedDate = date.Date;
        }

        public void GetAppointmentData()
        {
        }
    }
}
