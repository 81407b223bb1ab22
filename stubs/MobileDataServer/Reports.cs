// Part of the replacement for MobileData.aspx: the reports, each figure computed from the seed's sales
// tickets and appointments.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace MobileDataServer
{
    public partial class MobileDataServer
    {
        IEnumerable<Ticket> TicketsBetween(DateTime first, DateTime last, string employeeId) =>
            data.Tickets.Where(t => DateOf(t.Day) >= first.Date && DateOf(t.Day) <= last.Date && (employeeId == null || t.Employee == employeeId));

        IEnumerable<Appointment> AppointmentsBetween(DateTime first, DateTime last, string employeeId) =>
            data.Appointments.Where(a => DateOf(a.Day) >= first.Date && DateOf(a.Day) <= last.Date && (employeeId == null || a.Employee == employeeId));

        /// <summary>
        /// reportsalontotals (employeeId null: the whole salon) and reportemployeetotals.
        /// </summary>
        string DailyTotals(Request request, string employeeId)
        {
            DateTime date = ParseDate(request.Param(1));
            var tickets = TicketsBetween(date, date, employeeId).ToList();
            var appointments = AppointmentsBetween(date, date, employeeId).ToList();
            if (tickets.Count == 0 && appointments.Count == 0)
                return Records(Enumerable.Empty<System.Xml.Linq.XElement>());

            return Records(new[] { Record(("retail", Money(tickets.Sum(t => t.Retail))), ("service", Money(tickets.Sum(t => t.Service))),
                ("gift", Money(tickets.Sum(t => t.Gift))), ("clientstoday", tickets.Select(t => t.Client).Distinct().Count()),
                ("servicesscheduled", appointments.Count), ("prebooks", tickets.Count(t => t.Prebook))) });
        }

        static decimal Stat(string stat, List<Ticket> tickets, List<Appointment> appointments)
        {
            decimal service = tickets.Sum(t => t.Service);
            decimal retail = tickets.Sum(t => t.Retail);
            switch (stat)
            {
                case "SS": return service;
                case "RS": return retail;
                case "TS": return service + retail;
                case "PB": return tickets.Count(t => t.Prebook);
                case "RTS": return service == 0 ? 0 : Math.Round(retail / service * 100, 2);
                case "NS": return appointments.Count;
                case "NC": return tickets.Select(t => t.Client).Distinct().Count();
            }
            throw new Refusal("Unknown report stat " + stat + ".");
        }

        /// <summary>
        /// currentvalue covers param4 to param5, oldervalue param6 to param7.
        /// </summary>
        string ReportStat(Request request)
        {
            string stat = request.Param(1);
            DateTime currentFirst = ParseDate(request.Param(4)), currentLast = ParseDate(request.Param(5));
            DateTime olderFirst = ParseDate(request.Param(6)), olderLast = ParseDate(request.Param(7));

            System.Xml.Linq.XElement Row(string name, string id, string employeeId) => Record(("empname", name), ("empid", id),
                ("currentvalue", Stat(stat, TicketsBetween(currentFirst, currentLast, employeeId).ToList(), AppointmentsBetween(currentFirst, currentLast, employeeId).ToList()).ToString(CultureInfo.InvariantCulture)),
                ("oldervalue", Stat(stat, TicketsBetween(olderFirst, olderLast, employeeId).ToList(), AppointmentsBetween(olderFirst, olderLast, employeeId).ToList()).ToString(CultureInfo.InvariantCulture)));

            if (request.Param(3) == "TOTALS")
                return Records(new[] { Row("Total", "0", null) });
            return Records(data.Employees.Select(e => Row(e.FirstLast, e.Id, e.Id)));
        }

        static double Ratio(double value, double of) => of == 0 ? 0 : Math.Round(value / of, 2);

        string EmployeeGoals(Request request)
        {
            DateTime first = ParseDate(request.Param(1)), last = ParseDate(request.Param(2));
            Employee employee = FindEmployee(request.Param(3)) ?? throw new Refusal("Could not find the employee.");
            var tickets = TicketsBetween(first, last, employee.Id).ToList();
            var appointments = AppointmentsBetween(first, last, employee.Id).ToList();
            GoalPlan plan = data.GoalPlan;
            double Goal(string key) => plan.Goals.TryGetValue(key, out double goal) ? goal : 0;
            double ToGoal(double actual, string key) => Ratio(actual * 100, Goal(key));

            double service = (double)tickets.Sum(t => t.Service), retail = (double)tickets.Sum(t => t.Retail);
            double guests = tickets.Select(t => t.Client).Distinct().Count();
            double serviceTickets = tickets.Count(t => t.Service > 0);
            double prebooks = tickets.Count(t => t.Prebook);
            double days = tickets.Select(t => t.Day).Distinct().Count();
            double rts = Ratio(retail * 100, service), prebookPercent = Ratio(prebooks * 100, serviceTickets);
            double averageTicket = Ratio(service, serviceTickets), gifts = tickets.Count(t => t.Gift > 0);
            double referrals = appointments.Count(a => a.ApptType == "4"), perGuest = Ratio(retail, guests);
            double unitsPerGuest = Ratio(tickets.Sum(t => t.RetailUnits), guests), perDay = Ratio(service + retail, days);

            var plannedGoals = new Dictionary<string, object> { ["GoalPlanId"] = plan.Id, ["PlanType"] = plan.PlanType, ["PlanName"] = plan.PlanName };
            foreach (var goal in plan.Goals)
                plannedGoals[goal.Key] = goal.Value;

            var collection = new Dictionary<string, object>
            {
                ["EmployeeId"] = int.Parse(employee.Id, CultureInfo.InvariantCulture), ["EmployeeName"] = employee.FirstLast,
                ["FromDate"] = first, ["ToDate"] = last, ["Plan"] = plannedGoals, ["DaysWorked"] = days, ["TotalTicketCount"] = tickets.Count,
                ["RTSPercent"] = rts, ["RTSPercentPercentToGoal"] = ToGoal(rts, "RTSPercent"),
                ["RTSPercentServiceProvider"] = rts, ["RTSPercentPercentToGoalServiceProvider"] = ToGoal(rts, "RTSPercentServiceProvider"),
                ["PrebookPercent"] = prebookPercent, ["PrebookPercentPercentOfGoal"] = ToGoal(prebookPercent, "PrebookPercent"),
                ["ServicePrebookPercent"] = prebookPercent, ["ServicePrebookPercentPercentOfGoal"] = ToGoal(prebookPercent, "ServicePrebookPercent"),
                ["AverageServiceTicketAmount"] = averageTicket, ["AverageServiceTicketAmountPercentOfGoal"] = ToGoal(averageTicket, "AverageServiceTicketAmount"),
                ["GiftCertsSold"] = gifts, ["GiftCertsSoldPercentOfGoal"] = ToGoal(gifts, "GiftCertsSold"),
                ["ReferralsByFrontDesk"] = referrals, ["ReferralsByFrontDeskPercentOfGoal"] = ToGoal(referrals, "ReferralsByFrontDesk"),
                ["TotalGuests"] = guests, ["TotalGuestsPercentToGoal"] = ToGoal(guests, "TotalGuests"),
                ["TotalNumberOfServices"] = appointments.Count, ["TotalNumberOfServicesPercentToGoal"] = ToGoal(appointments.Count, "TotalNumberOfServices"),
                ["RetailDollarPerGuest"] = perGuest, ["RetailDollarPerGuestPercentToGoal"] = ToGoal(perGuest, "RetailDollarPerGuest"),
                ["PrebooksNeeded"] = prebooks, ["PrebooksNeededPercentToGoal"] = ToGoal(prebooks, "PrebooksNeeded"),
                ["TotalService"] = service, ["TotalServicePercentToGoal"] = ToGoal(service, "ServiceDollarAmount"),
                ["TotalRetail"] = retail, ["TotalRetailPercentToGoal"] = ToGoal(retail, "RetailDollarAmount"),
                ["RetailUnitPerGuest"] = unitsPerGuest, ["RetailUnitsPerGuestToGoal"] = ToGoal(unitsPerGuest, "RetailUnitsPerGuest"),
                ["AverageDollarsPerDay"] = perDay, ["AverageDollarsPerDayToGoal"] = ToGoal(perDay, "AverageDollarsPerDay"),
                ["GuestsPerDay"] = Ratio(guests, days), ["DailyServiceSales"] = Ratio(service, days), ["DailyRetailSales"] = Ratio(retail, days),
                ["ApptTypeGoals"] = plan.ApptTypeGoals.Select(g =>
                {
                    double actual = appointments.Count(a => a.ApptType == g.ApptTypeId.ToString(CultureInfo.InvariantCulture));
                    return new Dictionary<string, object> { ["ApptTypeId"] = g.ApptTypeId, ["ApptTypeName"] = g.Name, ["GoalPlanId"] = plan.Id,
                        ["GoalAmount"] = g.Goal, ["ActualAmount"] = actual, ["PercentToGoal"] = Ratio(actual * 100, g.Goal) };
                }).ToList(),
                ["ServiceTypeGoals"] = plan.ServiceTypeGoals.Select(g =>
                {
                    double actual = appointments.Count(a => data.Services.Any(s => s.Id == a.Service && s.Type == g.ServiceTypeId));
                    return new Dictionary<string, object> { ["ServiceTypeId"] = g.ServiceTypeId, ["ServiceTypeName"] = g.Name, ["GoalPlanId"] = plan.Id,
                        ["GoalAmount"] = g.Goal, ["ActualAmount"] = actual, ["PercentToGoal"] = Ratio(actual * 100, g.Goal) };
                }).ToList()
            };
            return "<root>" + JsonSerializer.Serialize(new[] { collection }) + "</root>";
        }
    }
}
