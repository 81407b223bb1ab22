// Part of the replacement for MobileData.aspx: employees, services, products, tasks, work hours,
// resource categories and appointment types.
using System;
using System.Globalization;
using System.Linq;

namespace MobileDataServer
{
    public partial class MobileDataServer
    {
        Employee FindEmployee(string id) => data.Employees.FirstOrDefault(e => e.Id == id);

        string EmployeeList(Request request)
        {
            string search = request.Param(1);
            return Records(data.Employees.Where(e => Matches(search, e.FirstLast, e.HomePhone, e.CellPhone, e.Email))
                .Select(e => Record(("employeeid", e.Id), ("firstlast", e.FirstLast), ("firstname", e.First), ("lastname", e.Last),
                    ("addr1", e.Address1), ("addr2", e.Address2), ("city", e.City), ("state", e.State), ("zipcode", e.Postal),
                    ("homephone", e.HomePhone), ("mobilephone", e.CellPhone), ("email", e.Email))));
        }

        string CategoryName(string id) => data.ResourceCategories.FirstOrDefault(c => c.Id == id)?.Description ?? "";

        string ServiceList(Request request)
        {
            bool qualifiedOnly = request.Param(1).Equals("true", StringComparison.OrdinalIgnoreCase);
            string employeeId = request.Param(3);
            string search = request.Param(4);
            return Records(data.Services
                .Where(s => !qualifiedOnly || s.Employees.Contains(employeeId))
                .Where(s => Matches(search, s.Description, s.ItemId))
                .Select(s =>
                {
                    var record = Record(("invmasterid", s.Id), ("description", s.Description), ("itemid", s.ItemId),
                        ("inittime", s.Init), ("delaytime", s.Delay), ("comptime", s.Comp),
                        ("cat1id", s.Cat1), ("cat2id", s.Cat2), ("cat1name", CategoryName(s.Cat1)), ("cat2name", CategoryName(s.Cat2)));
                    for (int i = 0; i < s.Prices.Count; i++)
                        record.Add(new System.Xml.Linq.XElement("sprice" + (i + 1), Money(s.Prices[i])));
                    return record;
                }));
        }

        string ProductList(Request request)
        {
            string search = request.Param(1);
            return Records(data.Products.Where(p => Matches(search, p.Description, p.ItemId))
                .Select(p => Record(("invmasterid", p.Id), ("itemid", p.ItemId), ("description", p.Description), ("price", Money(p.Price)))));
        }

        string TaskList(Request request)
        {
            string employeeId = request.Param(1);
            return Records(data.Tasks.Where(t => t.AssignedTo == employeeId)
                .Select(t => Record(("createdon", DateOf(t.Day).ToString("yyyy-MM-dd HH:mm:ss")), ("assigndate", DateOf(t.Day).ToString("yyyy-MM-dd")),
                    ("taskname", t.Name), ("taskdetails", t.Details), ("startdate", DateOf(t.Day).ToString("yyyy-MM-dd")), ("assignedemployeeid", t.AssignedTo))));
        }

        string AddTask(Request request, Employee user)
        {
            if (FindEmployee(request.Param(2)) == null)
                throw new Refusal("Could not find the employee to assign the task to.");
            if (request.Param(3) == "")
                throw new Refusal("A task needs a name.");
            data.Tasks.Add(new TaskItem { Id = NewId(), From = user.Id, AssignedTo = request.Param(2), Day = 0, Name = request.Param(3), Details = request.Param(4) });
            return Success(1);
        }

        /// <summary>
        /// The employee's scheduled hours on a date, from the weekly template; null when not
        /// scheduled.
        /// </summary>
        string[] WorkHours(string employeeId, DateTime date)
        {
            WorkSchedule schedule = data.WorkSchedules.FirstOrDefault(w => w.Employee == employeeId);
            if (schedule == null || !schedule.Days.TryGetValue(DayKey(date), out string[] hours))
                return null;
            return hours;
        }

        string WorkList(Request request)
        {
            DateTime from = ParseDate(request.Param(1)).Date;
            string employeeId = request.Param(2);
            return Records(Enumerable.Range(0, 14).Select(i => from.AddDays(i)).Select(date =>
            {
                string[] hours = WorkHours(employeeId, date);
                TimeOff off = data.TimeOff.FirstOrDefault(t => t.Employee == employeeId && DateOf(t.Day) == date);
                if (hours == null && off == null)
                    return null;
                return Record(("workday", date.ToString("yyyy-MM-dd")), ("beginday", (hours?[0] ?? "00:00") + ":00"),
                    ("endday", (hours?[1] ?? "00:00") + ":00"), ("worktype", off?.WorkType ?? "1"));
            }).Where(r => r != null));
        }

        string ResourceList(Request request)
        {
            string search = request.Param(1);
            return Records(data.ResourceCategories.Where(c => Matches(search, c.Description))
                .Select(c => Record(("apptresourcecatid", c.Id), ("description", c.Description))));
        }

        string AppointmentTypes()
        {
            return Records(data.AppointmentTypes.Select(t => Record(("appttypeid", t.Id), ("description", t.Description))));
        }
    }
}
