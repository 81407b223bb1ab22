// Part of the replacement for MobileData.aspx: the calendar (appointments, blocks, opening and work
// hours) and booking.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace MobileDataServer
{
    public partial class MobileDataServer
    {
        // The service's built-in appointment types; the tenant's own come from the seed.
        static readonly Dictionary<string, string> DefaultApptTypes = new Dictionary<string, string>
        {
            { "1", "New Client" }, { "2", "Shop Client" }, { "3", "Repeat/Request" }, { "4", "Referral" }
        };

        string ApptTypeName(string id) =>
            DefaultApptTypes.TryGetValue(id ?? "", out string name) ? name : data.AppointmentTypes.FirstOrDefault(t => t.Id == id)?.Description ?? "";

        Location FindLocation(string id) => data.Locations.FirstOrDefault(l => l.Id == id) ?? throw new Refusal("Could not find location " + id + ".");

        DateTime StartOf(Appointment a) => DateOf(a.Day) + ParseTime(a.Time);

        /// <summary>
        /// The times the employee is busy with an appointment: the initial minutes, then the
        /// completion minutes after the delay.
        /// </summary>
        IEnumerable<(int phase, DateTime start, DateTime end)> Phases(Appointment a)
        {
            DateTime start = StartOf(a);
            yield return (1, start, start.AddMinutes(a.Init));
            if (a.Comp > 0)
            {
                DateTime completion = start.AddMinutes(a.Init + a.Delay);
                yield return (2, completion, completion.AddMinutes(a.Comp));
            }
        }

        static string Stamp(DateTime time) => time.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture);

        static string Clock(string hhmm) => hhmm == null ? "" : hhmm + ":00";

        string CalendarAppointments(Request request)
        {
            string companyId = request.Param(1);
            string employeeId = request.Param(2);
            DateTime first = ParseDate(request.Param(3)).Date;
            DateTime last = ParseDate(request.Param(4)).Date;
            Location location = FindLocation(companyId);
            Employee employee = FindEmployee(employeeId);

            var records = new List<XElement>();
            foreach (Appointment a in data.Appointments.Where(a => a.Location == companyId && a.Employee == employeeId && DateOf(a.Day) >= first && DateOf(a.Day) <= last)
                .OrderBy(StartOf))
            {
                Client client = data.Clients.FirstOrDefault(c => c.Id == a.Client) ?? new Client { Id = a.Client };
                Service service = data.Services.FirstOrDefault(s => s.Id == a.Service);
                foreach (var phase in Phases(a))
                {
                    records.Add(Record(("apptstarttime", Stamp(phase.start)), ("apptendtime", Stamp(phase.end)), ("phase", phase.phase), ("aptblock", ""),
                        ("mycaption", service?.Description), ("apptdate", DateOf(a.Day).ToString("yyyy-MM-dd")),
                        ("apptdetailid", a.Id), ("inittime", a.Init), ("delaytime", a.Delay), ("comptime", a.Comp), ("memberid", client.Id),
                        ("employeeid", a.Employee), ("companyid", a.Location), ("firstlast", client.FirstLast), ("customerid", client.Id),
                        ("invmasterid", a.Service), ("empname", employee?.FirstLast), ("homephone", client.HomePhone), ("mobilephone", client.CellPhone),
                        ("email", client.Email), ("notes", a.Notes), ("apptresourcecatid1", a.Resource1), ("apptresourcecat1name", CategoryName(a.Resource1)),
                        ("apptresourcecatid2", a.Resource2), ("apptresourcecat2name", CategoryName(a.Resource2)), ("appttypeid", a.ApptType),
                        ("appttypename", ApptTypeName(a.ApptType)), ("appttype", a.ApptType), ("originalid", a.Id)));
                }
            }
            foreach (Block b in data.Blocks.Where(b => b.Location == companyId && b.Employee == employeeId && DateOf(b.Day) >= first && DateOf(b.Day) <= last))
            {
                DateTime start = DateOf(b.Day) + ParseTime(b.Start);
                DateTime end = DateOf(b.Day) + ParseTime(b.End);
                records.Add(Record(("apptstarttime", Stamp(start)), ("apptendtime", Stamp(end)), ("phase", 1), ("aptblock", "A"), ("mycaption", b.Notes),
                    ("apptdate", DateOf(b.Day).ToString("yyyy-MM-dd")), ("apptdetailid", b.Id), ("inittime", (int)(end - start).TotalMinutes),
                    ("delaytime", 0), ("comptime", 0), ("employeeid", b.Employee), ("companyid", b.Location), ("empname", employee?.FirstLast),
                    ("notes", b.Notes), ("originalid", b.Id)));
            }

            var hours = Record(("showscheduledhours", location.Options["showscheduledhours"].ToString().ToLower()), ("appttimeslot", location.SlotMinutes));
            foreach (string day in new[] { "sun", "mon", "tue", "wed", "thu", "fri", "sat" })
            {
                location.Hours.TryGetValue(day, out string[] open);
                hours.Add(new XElement(day + "start", Clock(open?[0])), new XElement(day + "close", Clock(open?[1])));
            }

            var workDays = new List<XElement>();
            for (DateTime date = first; date <= last; date = date.AddDays(1))
            {
                string[] work = WorkHours(employeeId, date);
                if (work != null)
                    workDays.Add(Record(("workdate", date.ToString("yyyy-MM-dd")), ("workstarttime", Clock(work[0])), ("workendtime", Clock(work[1]))));
            }

            return new XElement("root", Values(1, records), Values(2, new[] { hours }), Values(3, workDays)).ToString(SaveOptions.DisableFormatting);
        }

        string CalendarUsers(Request request)
        {
            string companyId = request.Param(1);
            var employees = data.Employees.Where(e => e.Location == companyId).Select(e => Record(("employeeid", e.Id), ("firstlast", e.FirstLast)));
            var locations = data.Locations.Select(l => Record(("companyid", l.Id), ("companyname", l.Name)));
            return new XElement("root", Values(1, employees), Values(2, locations)).ToString(SaveOptions.DisableFormatting);
        }

        static int Minutes(string text) =>
            (int)Math.Round(double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : 0);

        static bool IsNew(string id) => id == "" || id == "0";

        string AddUpdateAppointment(Request request)
        {
            Location location = FindLocation(request.Param(3));
            Employee employee = FindEmployee(request.Param(5)) ?? throw new Refusal("Could not find the employee.");
            if (!data.Clients.Any(c => c.Id == request.Param(4)))
                throw new Refusal("Could not find the client.");
            if (!data.Services.Any(s => s.Id == request.Param(6)))
                throw new Refusal("Could not find the service.");

            string id = request.Param(11);
            Appointment appointment = IsNew(id) ? new Appointment { Id = NewId() } : data.Appointments.FirstOrDefault(a => a.Id == id) ?? throw new Refusal("Could not find appointment " + id + ".");
            DateTime date = ParseDate(request.Param(1)).Date;
            var booked = new Appointment
            {
                Id = appointment.Id, Location = location.Id, Employee = employee.Id, Client = request.Param(4), Service = request.Param(6),
                Day = DayOf(date), Time = ParseTime(request.Param(2)).ToString(@"hh\:mm"), Init = Minutes(request.Param(7)), Delay = Minutes(request.Param(8)),
                Comp = Minutes(request.Param(9)), Notes = request.Param(10), Resource1 = request.Param(15), Resource2 = request.Param(16), ApptType = request.Param(19)
            };
            DateTime start = StartOf(booked);
            DateTime end = start.AddMinutes(booked.Init + booked.Delay + booked.Comp);

            if (!request.Param(12).Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                if (!location.Hours.TryGetValue(DayKey(date), out string[] open) || start < date + ParseTime(open[0]) || end > date + ParseTime(open[1]))
                    throw new Refusal("The appointment is outside the location's opening hours.");
            }
            if (request.Param(13).Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                string[] work = WorkHours(employee.Id, date);
                if (work == null || start < date + ParseTime(work[0]) || end > date + ParseTime(work[1]))
                    throw new Refusal("The appointment is outside the employee's work hours.");
            }
            if (!request.Param(14).Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                var busy = data.Appointments.Where(a => a.Employee == employee.Id && a.Id != booked.Id && a.Day == booked.Day).SelectMany(a => Phases(a).Select(p => (p.start, p.end)))
                    .Concat(data.Blocks.Where(b => b.Employee == employee.Id && b.Day == booked.Day).Select(b => (start: date + ParseTime(b.Start), end: date + ParseTime(b.End))));
                if (Phases(booked).Any(p => busy.Any(other => p.start < other.end && other.start < p.end)))
                    throw new Refusal("The employee already has an appointment or block at that time.");
            }

            data.Appointments.Remove(appointment);
            data.Appointments.Add(booked);
            return Success(1);
        }

        string AddBlock(Request request)
        {
            Location location = FindLocation(request.Param(1));
            Employee employee = FindEmployee(request.Param(2)) ?? throw new Refusal("Could not find the employee.");
            string id = request.Param(8);
            Block block = IsNew(id) ? new Block { Id = NewId() } : data.Blocks.FirstOrDefault(b => b.Id == id) ?? throw new Refusal("Could not find block " + id + ".");
            TimeSpan start = ParseTime(request.Param(4));
            TimeSpan end = ParseTime(request.Param(5));
            if (end <= start)
                throw new Refusal("A block must end after it starts.");
            if (Minutes(request.Param(7)) != location.SlotMinutes)
                throw new Refusal("The calendar time slot " + request.Param(7) + " is not the location's " + location.SlotMinutes + " minutes.");

            block.Location = location.Id;
            block.Employee = employee.Id;
            block.Day = DayOf(ParseDate(request.Param(3)));
            block.Start = start.ToString(@"hh\:mm");
            block.End = end.ToString(@"hh\:mm");
            block.Notes = request.Text(6);
            if (!data.Blocks.Contains(block))
                data.Blocks.Add(block);
            return Success(1);
        }

        string DeleteAppointment(Request request)
        {
            string id = request.Param(1);
            int removed = data.Appointments.RemoveAll(a => a.Id == id) + data.Blocks.RemoveAll(b => b.Id == id);
            if (removed == 0)
                throw new Refusal("Could not find appointment " + id + ".");
            return Success(1);
        }
    }
}
