using System;
using System.IO;
using System.Threading;
using SQLite;
using StubPlatform;
using Xamarin.Forms;

namespace TelreTo.Host
{
    /// <summary>
    /// The head's part of the app: the app's SQLite file in the user's local data folder.
    /// </summary>
    public class LocalSQLite : ISQLite
    {
        public SQLiteConnection GetConnection()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "TelreTo");
            Directory.CreateDirectory(folder);
            return new SQLiteConnection(Path.Combine(folder, "TelreTo.db3"));
        }
    }

    /// <summary>
    /// Starts the app as a phone head does: the platform, the app's ISQLite, then App and its start.
    /// </summary>
    public static class Start
    {
        public static Phone Phone { get; private set; }

        public static App Run()
        {
            if (Phone == null)
            {
                Phone = new Phone();
                DependencyService.Register<ISQLite, LocalSQLite>();
            }

            string directoryUrl = Environment.GetEnvironmentVariable("TELRETO_DIRECTORY_URL");
            if (!string.IsNullOrEmpty(directoryUrl))
            {
                Settings.gDirectoryUrl = directoryUrl;
            }

            App app = Phone.MainThread.Invoke(() => new App());
            Phone.Load(app);
            Phone.MainThread.Invoke(() => app.SendStart());
            return app;
        }

        public static void Main()
        {
            Run();
            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            stop.Wait();
        }
    }
}
