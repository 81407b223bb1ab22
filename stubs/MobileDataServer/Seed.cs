// Part of the replacement for the booking service's MobileData.aspx: the shape of seed.json. Every "Day"
// is a count of days from today, so the seeded week is always around the day the server starts.
using System.Collections.Generic;

namespace MobileDataServer
{
    public class Seed
    {
        public Tenant Tenant { get; set; }
        public List<Location> Locations { get; set; }
        public List<Profile> Profiles { get; set; }
        public List<Employee> Employees { get; set; }
        public List<Client> Clients { get; set; }
        public List<ServiceType> ServiceTypes { get; set; }
        public List<Service> Services { get; set; }
        public List<Product> Products { get; set; }
        public List<Named> ResourceCategories { get; set; }
        public List<Named> AppointmentTypes { get; set; }
        public List<TaskItem> Tasks { get; set; }
        public List<WorkSchedule> WorkSchedules { get; set; }
        public List<TimeOff> TimeOff { get; set; }
        public List<Appointment> Appointments { get; set; }
        public List<Block> Blocks { get; set; }
        public List<Ticket> Tickets { get; set; }
        public GoalPlan GoalPlan { get; set; }
    }

    public class Tenant
    {
        public string Id { get; set; }
        public string Guid { get; set; }
        public List<string> ApprovedIps { get; set; }
    }

    public class Location
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Guid { get; set; }
        public int SlotMinutes { get; set; }
        // Weekday ("sun" … "sat") to opening and closing time; a missing day is closed.
        public Dictionary<string, string[]> Hours { get; set; }
        public Dictionary<string, System.Text.Json.JsonElement> Options { get; set; }
    }

    public class Profile
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Dictionary<string, bool> Flags { get; set; }
    }

    public class Employee
    {
        public string Id { get; set; }
        public string First { get; set; }
        public string Last { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public string Profile { get; set; }
        public string Location { get; set; }
        public string Guid { get; set; }
        public string Address1 { get; set; } = "";
        public string Address2 { get; set; } = "";
        public string City { get; set; } = "";
        public string State { get; set; } = "";
        public string Postal { get; set; } = "";
        public string HomePhone { get; set; } = "";
        public string CellPhone { get; set; } = "";
        public string FirstLast => First + " " + Last;
    }

    public class Client
    {
        public string Id { get; set; }
        public string First { get; set; } = "";
        public string Last { get; set; } = "";
        public string Address1 { get; set; } = "";
        public string Address2 { get; set; } = "";
        public string City { get; set; } = "";
        public string State { get; set; } = "";
        public string Postal { get; set; } = "";
        public string HomePhone { get; set; } = "";
        public string CellPhone { get; set; } = "";
        public string Email { get; set; } = "";
        public List<Note> Notes { get; set; } = new List<Note>();
        public List<Formula> Formulas { get; set; } = new List<Formula>();
        public string FirstLast => First + " " + Last;
    }

    public class Note
    {
        public int Day { get; set; }
        public string Text { get; set; }
        public string By { get; set; }
    }

    public class Formula
    {
        public int Day { get; set; }
        public string Description { get; set; }
        public string Specs { get; set; }
        public string By { get; set; }
    }

    public class ServiceType
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public class Service
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string Description { get; set; }
        public int Type { get; set; }
        public int Init { get; set; }
        public int Delay { get; set; }
        public int Comp { get; set; }
        public List<decimal> Prices { get; set; }
        public string Cat1 { get; set; }
        public string Cat2 { get; set; }
        public List<string> Employees { get; set; }
    }

    public class Product
    {
        public string Id { get; set; }
        public string ItemId { get; set; }
        public string Description { get; set; }
        public decimal Price { get; set; }
    }

    public class Named
    {
        public string Id { get; set; }
        public string Description { get; set; }
    }

    public class TaskItem
    {
        public string Id { get; set; }
        public string From { get; set; }
        public string AssignedTo { get; set; }
        public int Day { get; set; }
        public string Name { get; set; }
        public string Details { get; set; }
    }

    public class WorkSchedule
    {
        public string Employee { get; set; }
        public string Location { get; set; }
        public Dictionary<string, string[]> Days { get; set; }
    }

    public class TimeOff
    {
        public string Employee { get; set; }
        public int Day { get; set; }
        public string WorkType { get; set; }
    }

    public class Appointment
    {
        public string Id { get; set; }
        public string Location { get; set; }
        public string Employee { get; set; }
        public string Client { get; set; }
        public string Service { get; set; }
        public int Day { get; set; }
        public string Time { get; set; }
        public int Init { get; set; }
        public int Delay { get; set; }
        public int Comp { get; set; }
        public string Notes { get; set; } = "";
        public string Resource1 { get; set; } = "";
        public string Resource2 { get; set; } = "";
        public string ApptType { get; set; } = "";
    }

    public class Block
    {
        public string Id { get; set; }
        public string Location { get; set; }
        public string Employee { get; set; }
        public int Day { get; set; }
        public string Start { get; set; }
        public string End { get; set; }
        public string Notes { get; set; }
    }

    public class Ticket
    {
        public string Location { get; set; }
        public string Employee { get; set; }
        public string Client { get; set; }
        public int Day { get; set; }
        public decimal Service { get; set; }
        public decimal Retail { get; set; }
        public decimal Gift { get; set; }
        public int RetailUnits { get; set; }
        public bool Prebook { get; set; }
    }

    public class GoalPlan
    {
        public int Id { get; set; }
        public int PlanType { get; set; }
        public string PlanName { get; set; }
        public Dictionary<string, double> Goals { get; set; }
        public List<TypeGoal> ApptTypeGoals { get; set; }
        public List<TypeGoal> ServiceTypeGoals { get; set; }
    }

    public class TypeGoal
    {
        public int ApptTypeId { get; set; }
        public int ServiceTypeId { get; set; }
        public string Name { get; set; }
        public double Goal { get; set; }
    }
}
