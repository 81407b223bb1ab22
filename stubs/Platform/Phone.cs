// The stand-in for the phone platform as a whole: it starts the main thread and the platform services,
// shows the application's pages as a renderer would (each shown page is enabled and gets Appearing),
// prints each page and each alert, and answers alerts and action sheets. It draws nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StubPlatform
{
    public class Phone
    {
        readonly Queue<string> answers = new Queue<string>();
        readonly List<string> alerts = new List<string>();
        Page current;

        public Phone()
        {
            MainThread = new MainThread();
            Device.PlatformServices = new PlatformServices(MainThread);
            Device.Info = new PhoneDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();

            // MessagingCenter holds its subscribers weakly; this instance keeps itself alive.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, OnAlert);
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, OnActionSheet);
        }

        public MainThread MainThread { get; }

        /// <summary>
        /// Every alert and action sheet so far, as "Title: message".
        /// </summary>
        public string[] Alerts
        {
            get { lock (alerts) return alerts.ToArray(); }
        }

        public Page CurrentPage => MainThread.Invoke(() => current);

        /// <summary>
        /// The next alert or action sheet is answered with this text (an alert's accept or cancel
        /// text, an action sheet's button) instead of the default.
        /// </summary>
        public void QueueAnswer(string answer)
        {
            lock (answers) answers.Enqueue(answer);
        }

        /// <summary>
        /// Shows the application's main page as the head does once the application is loaded.
        /// </summary>
        public void Load(Application application)
        {
            MainThread.Invoke(() => Attach(application.MainPage));
        }

        /// <summary>
        /// Waits until the condition, checked on the main thread, holds; false after the timeout.
        /// </summary>
        public bool WaitFor(Func<bool> condition, int timeoutMs = 10000)
        {
            var until = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (DateTime.UtcNow < until)
            {
                if (MainThread.Invoke(condition))
                    return true;
                Thread.Sleep(20);
            }
            return MainThread.Invoke(condition);
        }

        public bool WaitForAlert(string text, int timeoutMs = 10000)
        {
            return WaitFor(() => Alerts.Any(a => a.Contains(text)), timeoutMs);
        }

        void Attach(Page page)
        {
            if (page == null)
                return;
            page.IsPlatformEnabled = true;
            if (page is NavigationPage navigation)
            {
                foreach (var stacked in navigation.Navigation.NavigationStack)
                    stacked.IsPlatformEnabled = true;
                navigation.Pushed += (s, e) => Show(e.Page);
                navigation.Popped += (s, e) => Show(navigation.CurrentPage);
                navigation.PoppedToRoot += (s, e) => Show(navigation.CurrentPage);
                Show(navigation.CurrentPage);
            }
            else
            {
                Show(page);
            }
        }

        void Show(Page page)
        {
            if (page == current)
                return;
            current?.SendDisappearing();
            current = page;
            page.IsPlatformEnabled = true;
            Console.WriteLine("PAGE: " + page.GetType().FullName + " \"" + page.Title + "\"");
            page.SendAppearing();
        }

        string NextAnswer()
        {
            lock (answers) return answers.Count > 0 ? answers.Dequeue() : null;
        }

        void OnAlert(Page sender, AlertArguments args)
        {
            string answer = NextAnswer();
            lock (alerts) alerts.Add(args.Title + ": " + args.Message);
            Console.WriteLine("ALERT: " + args.Title + ": " + args.Message + " [" + (answer ?? args.Accept ?? args.Cancel) + "]");
            args.SetResult(answer == null ? args.Accept != null : answer == args.Accept);
        }

        void OnActionSheet(Page sender, ActionSheetArguments args)
        {
            string answer = NextAnswer() ?? args.Buttons.FirstOrDefault() ?? args.Cancel;
            lock (alerts) alerts.Add(args.Title + ": " + string.Join(" | ", args.Buttons));
            Console.WriteLine("ACTION SHEET: " + args.Title + ": " + string.Join(" | ", args.Buttons) + " [" + answer + "]");
            args.SetResult(answer);
        }
    }
}
