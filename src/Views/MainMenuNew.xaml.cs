/*
 * Main menu page that shows the tasks button or the logoff button depending on the company
 * record's preferred flag, adjusts the header layout on Android, and pushes a feature page for
 * each tapped tile. Most tiles check a permission flag on Settings.gCompanyRecord first and show a
 * warning alert instead when it is false; Work Hours and Reports have no check.
 * Settings.gCompanyRecord must be set before this page is constructed, since the constructor reads
 * it.
 */
using System;

using Xamarin.Forms;

namespace TelreTo.Views
{
  public partial class MainMenuNew : ContentPage
  {
		public MainMenuNew()
		{
			// Named XAML elements only exist after this call, so every assignment below must
			// follow it.
			InitializeComponent();

			// Dynamic Feature Visibility
			buttonTasks.IsVisible = Settings.gCompanyRecord.IsPreferred;
			// Exactly one of the tasks and logoff buttons is visible at a time.
			buttonLogoff.IsVisible = !Settings.gCompanyRecord.IsPreferred;


			// Colours...
			gridMain.BackgroundColor = Color.FromRgb(236, 240, 241);

			// Platform Specific Padding....
			if (Device.RuntimePlatform == Device.Android)
			{
				HeaderLabel.HorizontalOptions = LayoutOptions.Start;
				HeaderLabel.FontSize = 18;
				// Moves the header into the first grid column so that, together with Start
				// alignment, it sits left-aligned on Android.
				HeaderLabel.SetValue(Grid.ColumnProperty, 0);
				HeaderLabel.Padding = new Thickness(20, 0, 0, 0);
				lblLogoff.Padding = new Thickness(0, 0, 20, 0);

				// Android don't need this.
				cviOSTop.IsVisible = false;
				MenuTop.HeightRequest = 126;
			}


		}

		// 1. Appointments
		void buttonApptsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// PushAsync is not awaited, so the handler returns before the page transition
			// finishes.
			if (Settings.gCompanyRecord.SecAppointments)
				Navigation.PushAsync(new SchedulePage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		// 2. Clients
		void buttonClientsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecClientListAccess)
				Navigation.PushAsync(new ClientListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		// 3. Work Hours
		void buttonWorkHoursTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// Opens without any permission check.
			Navigation.PushAsync(new WorkHoursPage());
		}

		// 4. Reports
		void buttonReportsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			Navigation.PushAsync(new ReportListPage());
		}

		// 5. Employees
		void buttonEmployeesTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecEmployeeListAccess)
				Navigation.PushAsync(new EmployeeListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		// 6. Services
		void buttonServicesTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecServiceListAccess)
				Navigation.PushAsync(new ServiceListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		// 7. Products
		void buttonProductsTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecRetailListAccess)
				Navigation.PushAsync(new ProductListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		// 8. Tasks
		void buttonTasksTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			if (Settings.gCompanyRecord.SecTaskListAccess)
				Navigation.PushAsync(new TaskListPage());
			else
				DisplayAlert("Warning", "You do not have access to this feature.", "OK");
		}

		// 8. Logoff - iPhone
		void buttonLogoffTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			// Login details are cleared first, then the stack is popped back to its root page.
			Settings.ClearLoginDetails();
			Navigation.PopToRootAsync();
		}

		// X. Logoff Label
		async void LogoffTapGestureRecognizer_Tapped(object sender, EventArgs e)
		{
			Settings.ClearLoginDetails();
			// The pop is awaited here, unlike the button handler; otherwise both do the same
			// thing.
			await Navigation.PopToRootAsync();
		}

	}
}
