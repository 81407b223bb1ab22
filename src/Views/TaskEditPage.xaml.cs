using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace TelreTo.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TaskEditPage : ContentPage
    {
        TaskRecord TaskInfo;
        TaskListPage TaskPage;
        string EmployeeId = "0";
        public TaskEditPage(TaskListPage taskListPage)
        {
            InitializeComponent();   
            TaskInfo = new TaskRecord();    
            Title = "Add Task";
            TaskPage = taskListPage;
        }
        public TaskEditPage(TaskRecord taskInfo)
        {
            InitializeComponent();
            TaskInfo = taskInfo;
            if (TaskInfo != null)
            {
                Title = "Task Details";
                edtName.Text = TaskInfo.TaskName;
                edtDetails.Text = TaskInfo.TaskDetails;
                buttonEmployee.IsVisible = false;
                labelAssignTo.IsVisible = false;
                edtName.IsEnabled = false;
                edtDetails.IsEnabled = false;
            }
            ToolbarItems.Remove(btnSave); //menu bar button   
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }
        private async void btnSave_Clicked(object sender, EventArgs e)
        {
            int empId = 0;
            int.TryParse(EmployeeId, out empId);
            if(empId > 0)
            {
                try
                {
                    loadingPanel.IsBusy = true;
                    await System.Threading.Tasks.Task.Run(()=>
                    {
                        TaskRecord info = new TaskRecord();
                        info.AssignedTo = empId.ToString();
                        info.TaskName = edtName.Text != null ? edtName.Text.Trim() : "";
                        info.TaskDetails = edtDetails.Text != null ? edtDetails.Text.Trim() : "";

                        string outError = "";
                        bool result = WebRequests.AddTask(info, out outError);
                        Device.BeginInvokeOnMainThread(()=>
                        {
                            if (outError.ToLower().Contains("login:"))
                            {
                                Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");
                                Application.Current.MainPage.Navigation.PopToRootAsync();
                            }
                            else
                            {
                                if (result)
                                {
                                    TaskPage.Refresh();
                                    Navigation.PopAsync();
                                    DisplayAlert("Success", "Your task has been added.", "OK");
                                }
                                else
                                    DisplayAlert("Alert", "Could not add task. Please try again.", "OK");
                            }
                        });
                    });
                }
                finally
                {
                    loadingPanel.IsBusy = false;
                }
            }
            else            
                await DisplayAlert("Warning", "Could not add new task", "OK");            
        }

        public void SetEmployee(string employeeId, string employeeName)
        {
            EmployeeId = employeeId;
            buttonEmployee.Text = employeeName;
        }

        private void buttonEmployee_Clicked(object sender, EventArgs e)
        {
            EmployeeListPage employeeListPage = new EmployeeListPage(typeof(TaskEditPage), this);           
            Application.Current.MainPage.Navigation.PushAsync(employeeListPage);
        }

        
    }
}
