/*
 * Main menu page whose tap handlers open feature pages by pushing them onto the navigation stack.
 * Most handlers first check a permission flag on Settings.gCompanyRecord and show a warning alert
 * when it is false; work hours and reports open without a check. The constructor reads the same
 * record, so it must be populated before this page is built.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MainMenuPageDetail : ContentPage
	{
		public MainMenuPageDetail()
		{
			InitializeComponent ();
			// Tasks and Logoff never show together: when IsPreferred is true Tasks is visible and
			// Logoff hidden, and the reverse when it is false.
			buttonTasks.IsVisible = Settings.gCompanyRecord.IsPreferred;
			buttonLogoff.IsVisible = !Settings.gCompanyRecord.IsPreferred;

			// This runs after InitializeComponent, so it replaces any background the XAML gives
			// this grid.
			gridMain.BackgroundColor = Color.FromRgb(236, 240, 241);
		}

		private void buttonApptsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecAppointments)
				Navigation.PushAsync(new SchedulePage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		private void buttonClientsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecClientListAccess)
			Navigation.PushAsync(new ClientListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		/// <summary>
		/// No permission flag is checked here, so any user who reaches the menu can open work
		/// hours.
		/// </summary>
		private void buttonWorkHoursTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
				Navigation.PushAsync(new WorkHoursPage());
		}

		private void buttonReportsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
				Navigation.PushAsync(new ReportListPage());
		}

		private void buttonEmployeesTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecEmployeeListAccess)
				Navigation.PushAsync(new EmployeeListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		private void buttonServicesTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecServiceListAccess)
				Navigation.PushAsync(new ServiceListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		private void buttonProductsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecRetailListAccess)
				Navigation.PushAsync(new ProductListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		private void buttonTasksTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecTaskListAccess)
				Navigation.PushAsync(new TaskListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		private void buttonLogoffTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// Login details are cleared first, then every pushed page is popped back to the root
			// of the navigation stack.
			Settings.ClearLoginDetails();
			Navigation.PopToRootAsync();
		}
	}
}
