/*
 * Shows the task list fetched by WebRequests.GetTaskList, sorted by creation time. The constructor
 * and Refresh both start SetupTasks, which marks loadingPanel busy, fetches on a background thread
 * and hands the result back to the main thread. There a login error shows an alert and pops to the
 * root page; otherwise the list is bound or cleared. Selecting a row or the toolbar item pushes a
 * TaskEditPage.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;




namespace TelreTo.Views
{
    public partial class TaskListPage : ContentPage
    {
        public TaskListPage()
        {
            InitializeComponent();

            SetupTasks();
        }

        public void Refresh()
        {
            SetupTasks();
        }


        /// <summary>
        /// Being async void, callers such as the constructor continue without waiting for the fetch
        /// to finish.
        /// </summary>
        async void SetupTasks()
        {
            try
            {
                loadingPanel.IsBusy = true;

                await Task.Run(() =>
                {
                    string outError = "";

                    IOrderedEnumerable<TaskRecord> taskList = 
                        WebRequests.GetTaskList(out outError).OrderBy(item => item.CreatedOn);


                    // ItemsSource and alerts are UI operations, so they are queued to the main
                    // thread instead of running on the Task.Run worker.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        if (outError.ToLower().Contains("login:"))
                        {
                            Application.Current.MainPage.DisplayAlert("Login Error", outError.Replace("LOGIN:", ""), "OK");

                            Application.Current.MainPage.Navigation.PopToRootAsync();
                        }
                        else
                        {
                            if (taskList.Count() > 0)
                                ListView.ItemsSource = taskList;
                            else
                                ListView.ItemsSource = null;
                        }
                    });
                });
            }
            finally
            {
                loadingPanel.IsBusy = false;
            }
        }

        async void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                await Navigation.PushAsync(new TaskEditPage((TaskRecord) e.SelectedItem));
            }
            // Clearing the selection lets the same row be tapped again; the resulting
            // null-selection event is ignored by the check above.
            ListView.SelectedItem = null;
        }

        async void ToolbarItem_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new TaskEditPage(this));
        }
    }
}
