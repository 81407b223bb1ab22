// The console start of the replacement for the booking service's MobileData.aspx (see MobileDataServer.cs).
using System;
using System.Threading;

namespace MobileDataServer
{
    public static class Program
    {
        /// <summary>
        /// dotnet run --project stubs/MobileDataServer -- PORT
        /// </summary>
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (var server = new MobileDataServer(port))
            {
                server.Start();
                Console.WriteLine("MobileData server on " + server.Url + " (the tenant is on a billing hold)");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
