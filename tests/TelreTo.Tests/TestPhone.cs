using System;
using System.IO;
using System.Linq;
using StubPlatform;
using TelreTo.Host;
using Xamarin.Forms;

namespace TelreTo.Tests
{
    /// <summary>
    /// Starts the app as host/ does, on a data folder of the tests' own, and works its controls as a
    /// finger would, on the main thread.
    /// </summary>
    static class TestPhone
    {
        static readonly string dataFolder = Path.Combine(Path.GetTempPath(), "telreto-tests-" + Guid.NewGuid().ToString("N"));

        static TestPhone()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataFolder);
        }

        public static Phone Phone => Start.Phone;

        /// <summary>
        /// A start as after a fresh install: no stored login.
        /// </summary>
        public static App StartFresh()
        {
            string db = Path.Combine(dataFolder, "TelreTo", "TelreTo.db3");
            if (File.Exists(db))
                File.Delete(db);
            return Start.Run();
        }

        /// <summary>
        /// A server replacement of the test's own, which the next start's directory URL points at.
        /// </summary>
        public static MobileDataServer.MobileDataServer NewServer(bool paid = true)
        {
            var server = new MobileDataServer.MobileDataServer();
            if (paid)
                server.MarkTenantPaid();
            server.Start();
            Environment.SetEnvironmentVariable("TELRETO_DIRECTORY_URL", server.Url);
            return server;
        }

        /// <summary>
        /// Types the login into LoginPage and taps Login.
        /// </summary>
        public static void EnterLogin(string email, string password)
        {
            LoginPage login = Page<LoginPage>();
            Do(() =>
            {
                login.FindByName<Entry>("edtUsername").Text = email;
                login.FindByName<Entry>("edtPassword").Text = password;
            });
            Click(Named<Button>(login, "buttonLogin"));
        }

        /// <summary>
        /// A fresh start and a login that reaches the menu.
        /// </summary>
        public static Views.MainMenuNewTabs LoginAs(string email, string password)
        {
            StartFresh();
            EnterLogin(email, password);
            return Page<Views.MainMenuNewTabs>();
        }

        public static T Page<T>() where T : Page
        {
            if (!Phone.WaitFor(() => Phone.CurrentPage is T))
                throw new Exception("Expected " + typeof(T).Name + ", showing " + Phone.CurrentPage?.GetType().Name + "; alerts: " + string.Join(" / ", Phone.Alerts));
            return (T)Phone.CurrentPage;
        }

        public static T Get<T>(Func<T> read) => Phone.MainThread.Invoke(read);

        public static void Do(Action action) => Phone.MainThread.Invoke(action);

        public static T Named<T>(Element page, string name) => Get(() => page.FindByName<T>(name));

        public static void Tap(View view) => Do(() =>
        {
            foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>())
                tap.SendTapped(view);
        });

        public static void Click(Button button) => Do(() => ((IButtonController)button).SendClicked());

        /// <summary>
        /// Selects the picker's item with this text.
        /// </summary>
        public static void Choose(Element page, string picker, string description) => Do(() =>
        {
            Picker named = page.FindByName<Picker>(picker);
            named.SelectedItem = named.ItemsSource.Cast<SpinnerRecord>().First(r => r.Description == description);
        });

        public static void Toolbar(Page page, string text) => Do(() =>
            ((IMenuItemController)page.ToolbarItems.First(item => item.Text == text)).Activate());

        /// <summary>
        /// The rows of the page's list (its ListView named "ListView").
        /// </summary>
        public static T[] Items<T>(ContentPage page) =>
            Get(() => (page.FindByName<ListView>("ListView").ItemsSource?.Cast<T>() ?? Enumerable.Empty<T>()).ToArray());

        /// <summary>
        /// Taps the first row of the page's list that fits, once the list is filled.
        /// </summary>
        public static void Pick<T>(ContentPage page, Func<T, bool> which)
        {
            if (!Phone.WaitFor(() => Items<T>(page).Any(which)))
                throw new Exception("No such row on " + page.GetType().Name);
            Do(() =>
            {
                ListView list = page.FindByName<ListView>("ListView");
                list.SelectedItem = list.ItemsSource.Cast<T>().First(which);
            });
        }

        /// <summary>
        /// Types an older search and a newer one into the page's search bar while the server holds
        /// both answers, then answers the older one first: that stale answer must neither fill the
        /// list (stale) nor clear the busy indicator. Then answers the newer one.
        /// </summary>
        public static void SearchAnsweredOutOfTurn(MobileDataServer.MobileDataServer server, ContentPage page, string command, string older, string newer, Func<bool> stale)
        {
            string Search(string text) => "tenantid=1001 " + command + " param1=" + text;
            server.Hold(Search(older));
            server.Hold(Search(newer));
            foreach (string text in new[] { older, newer })
            {
                Do(() => page.FindByName<SearchBar>("searchBar").Text = text);
                if (!Phone.WaitFor(() => server.Commands.Contains(Search(text))))
                    throw new Exception("No search for " + text);
            }
            server.Release(Search(older));
            var busy = Named<Telerik.XamarinForms.Primitives.RadBusyIndicator>(page, "loadingPanel");
            if (Phone.WaitFor(() => !busy.IsBusy || stale(), 1500))
                throw new Exception("The older search's answer was used: busy " + Get(() => busy.IsBusy));
            server.Release(Search(newer));
            if (!Phone.WaitFor(() => !busy.IsBusy))
                throw new Exception("Still busy after the newer search");
        }

        public static void WaitForAlert(string text)
        {
            if (!Phone.WaitForAlert(text))
                throw new Exception("No alert \"" + text + "\"; alerts: " + string.Join(" / ", Phone.Alerts));
        }
    }
}
