/*
 * Shows one employee's name, address, phones and email in entry fields, with the full name as the
 * page title; nothing on this page writes them back.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EmployeeEditPage : ContentPage
    {
        public EmployeeEditPage(EmployeeRecord employee)
        {
            InitializeComponent();
            // A null employee leaves every field blank and the title as the page's own.
            if (employee != null)
            {
                Title = employee.FirstLast;
                edtFirstName.Text = employee.FirstName;
                edtLastName.Text = employee.LastName;
                edtAddress1.Text = employee.Address1;
                edtAddress2.Text = employee.Address2;
                edtCity.Text = employee.City;
                edtState.Text = employee.State;
                edtPostal.Text = employee.Postal;
                edtHomePhone.Text = employee.HomePhone;
                edtCellPhone.Text = employee.CellPhone;
                edtEmail.Text = employee.Email;
            }
        }
    }
}
