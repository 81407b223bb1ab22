// Replacement for the booking service's MobileData.aspx: both the directory that getproperserver asks and
// the tenant server. It takes the XML that the app posts and answers from the tenant in seed.json; changes
// made through the app stay in memory while it runs. It also stands in for the billing state: the tenant
// is on a billing hold older than a week unless a test calls MarkTenantPaid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Xml.Linq;

namespace MobileDataServer
{
    public partial class MobileDataServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly object gate = new object();
        readonly List<string> commands = new List<string>();
        readonly Dictionary<string, ManualResetEventSlim> holds = new Dictionary<string, ManualResetEventSlim>();
        readonly Seed data;
        readonly DateTime today = DateTime.Today;
        bool paid;
        volatile bool stopped;
        int nextId = 9000;

        public MobileDataServer(int port = 0, string seedPath = null)
        {
            seedPath = seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json");
            data = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            Port = port > 0 ? port : FreePort();
            listener.Prefixes.Add("http://127.0.0.1:" + Port + "/Services/");
        }

        public int Port { get; }

        public string Url => "http://127.0.0.1:" + Port + "/Services/MobileData.aspx";

        /// <summary>
        /// Every command received so far, with its parameters in the order sent: "tenantid=… command
        /// param1=…" for a wrapped command, "validate tenantid=…" for a validation.
        /// </summary>
        public string[] Commands
        {
            get { lock (gate) return commands.ToArray(); }
        }

        /// <summary>
        /// The billing stand-in: the tenant pays, so validate reports no billing hold from now on.
        /// </summary>
        public void MarkTenantPaid()
        {
            lock (gate) paid = true;
        }

        /// <summary>
        /// For a test: the answer to the command with this description (as Commands shows it) waits
        /// until Release, as a slow answer would.
        /// </summary>
        public void Hold(string command)
        {
            lock (gate) holds[command] = new ManualResetEventSlim();
        }

        public void Release(string command)
        {
            lock (gate) holds[command].Set();
        }

        public void Start()
        {
            listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "MobileData server" }.Start();
        }

        public void Dispose()
        {
            stopped = true;
            lock (gate)
                foreach (var hold in holds.Values)
                    hold.Set();
            listener.Close();
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    try
                    {
                        Serve(context);
                    }
                    catch (Exception) when (stopped)
                    {
                        // The server was stopped while this request was answered: nobody waits for the answer.
                    }
                });
            }
        }

        void Serve(HttpListenerContext context)
        {
            string answer;
            if (context.Request.HttpMethod != "POST" || !context.Request.Url.AbsolutePath.EndsWith("/MobileData.aspx", StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = 404;
                answer = "<!DOCTYPE html><html><body>Not found</body></html>";
            }
            else
            {
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                answer = Handle(body, context.Request.RemoteEndPoint.Address.ToString(), context.Request.Url.Authority);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.ContentType = "text/xml";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// Answers one posted document. remoteAddress is the caller's IP, authority this server's
        /// host:port as the caller reached it.
        /// </summary>
        public string Handle(string body, string remoteAddress, string authority)
        {
            XElement root;
            try
            {
                root = XDocument.Parse(body.Trim()).Root;
            }
            catch (Exception)
            {
                return Error("The request could not be read.");
            }

            var request = new Request(root);
            ManualResetEventSlim held;
            lock (gate)
            {
                commands.Add(request.Describe());
                holds.TryGetValue(request.Describe(), out held);
            }
            held?.Wait();
            lock (gate)
            {
                try
                {
                    switch (request.Command)
                    {
                        case "getproperserver":
                            return GetProperServer(request, authority);
                        case "validate":
                            return Validate(request, remoteAddress);
                    }

                    Employee user = FindLogin(request.Raw("username"), request.Raw("password"));
                    if (user == null || request.Raw("tenantid") != data.Tenant.Id)
                    {
                        return "<root><loginerror>Your login details could not be verified.</loginerror></root>";
                    }
                    return Dispatch(request, user);
                }
                catch (Refusal refusal)
                {
                    return Error(refusal.Message);
                }
            }
        }

        string Dispatch(Request request, Employee user)
        {
            switch (request.Command)
            {
                case "clientlistfiltered": return ClientList(request);
                case "addclient": return AddClient(request);
                case "updateclient": return UpdateClient(request);
                case "noteslist": return NotesList(request);
                case "addclientnote": return AddClientNote(request);
                case "formulalist": return FormulaList(request);
                case "addformula": return AddFormula(request);
                case "employeelistfiltered": return EmployeeList(request);
                case "servicelist": return ServiceList(request);
                case "productlist": return ProductList(request);
                case "tasklist": return TaskList(request);
                case "addtask": return AddTask(request, user);
                case "worklist": return WorkList(request);
                case "resourcecatlist": return ResourceList(request);
                case "calappointmenttypes": return AppointmentTypes();
                case "calappointments": return CalendarAppointments(request);
                case "caluserlist": return CalendarUsers(request);
                case "addupdateappointment": return AddUpdateAppointment(request);
                case "addblock": return AddBlock(request);
                case "deleteappointment": return DeleteAppointment(request);
                case "reportsalontotals": return DailyTotals(request, null);
                case "reportemployeetotals": return DailyTotals(request, request.Param(2));
                case "getreportstat": return ReportStat(request);
                case "getemployeegoals": return EmployeeGoals(request);
            }
            throw new Refusal("Unknown command " + request.Command + ".");
        }

        /* Login */

        Employee FindLogin(string email, string password)
        {
            return data.Employees.FirstOrDefault(e => string.Equals(e.Email, (email ?? "").Trim(), StringComparison.OrdinalIgnoreCase) && e.Password == password);
        }

        string GetProperServer(Request request, string authority)
        {
            if (FindLogin(request.Raw("username"), request.Raw("password")) == null)
            {
                return "<root></root>";
            }
            return "<root><server>" + authority + "</server></root>";
        }

        string Validate(Request request, string remoteAddress)
        {
            Employee employee = FindLogin(request.Raw("username"), request.Raw("password"));
            string tenantId = request.Raw("tenantid");
            if (employee == null || (tenantId != "" && tenantId != data.Tenant.Id))
            {
                return Error("The email address or password is not correct.");
            }

            Profile profile = data.Profiles.First(p => p.Id == employee.Profile);
            int ipFound = data.Tenant.ApprovedIps.Count(ip => ip == remoteAddress);
            var root = new XElement("root");
            foreach (Location location in data.Locations.Where(l => l.Id == employee.Location))
            {
                var record = new XElement("record",
                    new XElement("tenantid", data.Tenant.Id),
                    new XElement("mastertenantguid", data.Tenant.Guid),
                    new XElement("companyid", location.Id),
                    new XElement("companyname", location.Name),
                    new XElement("companyguid", location.Guid),
                    new XElement("employeeid", employee.Id),
                    new XElement("empname", employee.FirstLast),
                    new XElement("employeeloginguid", employee.Guid ?? ""),
                    new XElement("ipfound", ipFound),
                    new XElement("securityprofileid", profile.Id),
                    new XElement("billinghold", paid ? "false" : "true"),
                    new XElement("billingholddate", paid ? "" : today.AddDays(-30).ToString("yyyy-MM-dd")));
                foreach (var flag in profile.Flags)
                    record.Add(new XElement(flag.Key, flag.Value ? "true" : "false"));
                foreach (var option in location.Options)
                    record.Add(new XElement(option.Key, option.Value.ToString().ToLower()));
                root.Add(record);
            }
            return root.ToString(SaveOptions.DisableFormatting);
        }

        /* Helpers */

        static string Error(string message) => new XElement("root", new XElement("error", message)).ToString(SaveOptions.DisableFormatting);

        static string Success(object value) => new XElement("root", new XElement("success", value)).ToString(SaveOptions.DisableFormatting);

        static string Records(IEnumerable<XElement> records) => new XElement("root", records).ToString(SaveOptions.DisableFormatting);

        static XElement Record(params (string name, object value)[] fields) =>
            new XElement("record", fields.Select(f => new XElement(f.name, f.value ?? "")));

        static XElement Values(int index, IEnumerable<XElement> records) => new XElement("values" + index, new XElement("result", records));

        static bool Matches(string search, params string[] fields) =>
            search == "" || fields.Any(f => (f ?? "").IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0);

        static string Money(decimal value) => value.ToString("0.00", CultureInfo.InvariantCulture);

        string NewId() => (nextId++).ToString(CultureInfo.InvariantCulture);

        DateTime DateOf(int day) => today.AddDays(day);

        int DayOf(DateTime date) => (int)(date.Date - today).TotalDays;

        static DateTime ParseDate(string text)
        {
            if (!DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                throw new Refusal("The date " + text + " could not be read.");
            return date;
        }

        static TimeSpan ParseTime(string text)
        {
            if (!TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out TimeSpan time))
                throw new Refusal("The time " + text + " could not be read.");
            return time;
        }

        static string DayKey(DateTime date) => date.DayOfWeek.ToString().Substring(0, 3).ToLowerInvariant();

        class Refusal : Exception
        {
            public Refusal(string message) : base(message) { }
        }

        /// <summary>
        /// One posted document: its command(s) and parameters. Parameters are URL-decoded, as the app
        /// encodes them.
        /// </summary>
        class Request
        {
            readonly XElement root;

            public Request(XElement root)
            {
                this.root = root;
            }

            public string Command => Raw("command").ToLowerInvariant();

            public string Raw(string name) => WebUtility.UrlDecode((string)root.Element(name) ?? "").Trim();

            public string Param(int index) => Raw("param" + index);

            /// <summary>
            /// A text parameter that the app passed through CleanString, whose doubled quotes stand
            /// for one.
            /// </summary>
            public string Text(int index) => Param(index).Replace("''", "'");

            public string Describe() =>
                string.Join(" ", root.Elements().Where(e => e.Name != "username" && e.Name != "password")
                    .Select(e => e.Name == "command" ? WebUtility.UrlDecode(e.Value) : e.Name + "=" + WebUtility.UrlDecode(e.Value)));
        }
    }
}
