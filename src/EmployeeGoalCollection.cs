/*
 * Defines the data shapes for an employee goal report. EmployeeGoalList wraps a list of
 * EmployeeGoalCollection entries. Each entry carries an employee's actual figures for a date
 * range, each figure beside its percent-to-goal value, plus the Plan that holds the targets.
 * Appointment-type and service-type goals are separate row lists that pair a goal with an actual
 * amount and link to a plan through GoalPlanId. Nothing here computes a percentage; every value is
 * stored as supplied.
 */
using System;
using System.Collections.Generic;

namespace TelreTo
{
    public class EmployeeGoalCollection
    {
        public string MonthName { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeShort { get; set; }
        public string EmployeeName { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        /// <summary>
        /// Holds the target values that the actual figures on this entry are measured against.
        /// </summary>
        public Plan Plan { get; set; }

        /// <summary>
        /// Preformatted display text for the range. It is not derived from FromDate and ToDate
        /// here.
        /// </summary>
        public string SummaryTitleDateRange { get; set; }

        /// <summary>
        /// Each metric is followed by its percent field. The suffix varies between PercentToGoal,
        /// PercentOfGoal and ToGoal, so bindings must use the exact property name.
        /// </summary>
        public double RTSPercent { get; set; }
        public double RTSPercentPercentToGoal { get; set; }
        public double DaysWorked { get; set; }
        public double PrebookPercent { get; set; }
        public double PrebookPercentPercentOfGoal { get; set; }
        public double ServicePrebookPercent { get; set; }
        public double ServicePrebookPercentPercentOfGoal { get; set; }
        public double AverageServiceTicketAmount { get; set; }
        public double AverageServiceTicketAmountPercentOfGoal { get; set; }
        public double GiftCertsSold { get; set; }
        public double GiftCertsSoldPercentOfGoal { get; set; }
        public double ReferralsByFrontDesk { get; set; }
        public double ReferralsByFrontDeskPercentOfGoal { get; set; }
        public double TotalGuests { get; set; }
        public double TotalGuestsPercentToGoal { get; set; }
        public double TotalNumberOfServices { get; set; }
        public double TotalNumberOfServicesPercentToGoal { get; set; }
        public double RetailDollarPerGuest { get; set; }
        public double RetailDollarPerGuestPercentToGoal { get; set; }
        public double PrebooksNeeded { get; set; }
        public double PrebooksNeededPercentToGoal { get; set; }

        /// <summary>
        /// Per appointment-type goal rows for this employee. Plan carries its own list of the same
        /// type.
        /// </summary>
        public IList<ApptTypeGoals> ApptTypeGoals { get; set; }

        public IList<ServiceTypeGoals> ServiceTypeGoals { get; set; }

        public double TotalServicePercentToGoal { get; set; }
        public double TotalService { get; set; }
        public double TotalRetailPercentToGoal { get; set; }
        public double TotalRetail { get; set; }

        public double RTSPercentServiceProvider { get; set; }
        public double RTSPercentPercentToGoalServiceProvider { get; set; }
        public double RetailUnitPerGuest { get; set; }
        public double RetailUnitsPerGuestToGoal { get; set; }
        public double AverageDollarsPerDay { get; set; }
        public double AverageDollarsPerDayToGoal { get; set; }

        /// <summary>
        /// Typed only as object, so consumers must cast the elements themselves.
        /// </summary>
        public IList<object> CompanyIds { get; set; }

        public double GuestsPerDay { get; set; }
        public double DailyServiceSales { get; set; }
        public double DailyRetailSales { get; set; }

        public double TotalTicketCount { get; set; }

    }

    public class ApptTypeGoals
    {
        /// <summary>
        /// Identifies the link row between an appointment type and a goal plan.
        /// </summary>
        public int GoalApptTypeLinkId { get; set; }
        public int ApptTypeId { get; set; }
        public string ApptTypeName { get; set; }
        /// <summary>
        /// Matches Plan.GoalPlanId for the plan this goal belongs to.
        /// </summary>
        public int GoalPlanId { get; set; }
        public double GoalAmount { get; set; }
        public double ActualAmount { get; set; }
        public double PercentToGoal { get; set; }

    }

    public class ServiceTypeGoals
    {
        /// <summary>
        /// Identifies the link row between a service type and a goal plan.
        /// </summary>
        public int GoalServiceTypeLinkId { get; set; }
        public int ServiceTypeId { get; set; }
        public string ServiceTypeName { get; set; }
        public int GoalPlanId { get; set; }
        public double GoalAmount { get; set; }
        public double ActualAmount { get; set; }
        public double PercentToGoal { get; set; }

    }

    public class Plan
    {
        public int GoalPlanId { get; set; }
        /// <summary>
        /// Numeric plan type, with PlanTypeText as its display label. The two are not kept in sync
        /// here.
        /// </summary>
        public int PlanType { get; set; }
        public string PlanTypeText { get; set; }
        public string PlanName { get; set; }
        public double RTSPercent { get; set; }
        public double RTSPercentServiceProvider { get; set; }
        public double RetailUnitsPerGuest { get; set; }
        public double AverageServiceAmount { get; set; }
        public double AverageDollarsPerDay { get; set; }
        public double ServiceDollarAmount { get; set; }
        public double RetailDollarAmount { get; set; }
        public double AverageServiceTicketAmount { get; set; }
        public double PrebookPercent { get; set; }
        public double PrebooksNeeded { get; set; }
        public double GiftCertsSold { get; set; }
        public double ReferralsByFrontDesk { get; set; }
        public double TotalGuests { get; set; }
        public double TotalNumberOfServices { get; set; }
        public double RetailDollarPerGuest { get; set; }
        public double ServicePrebookPercent { get; set; }
        public IList<ApptTypeGoals> ApptTypeGoals { get; set; }
        public IList<ServiceTypeGoals> ServiceTypeGoals { get; set; }
    }

    public class EmployeeGoalList
    {
        /// <summary>
        /// The lowercase name is the property a deserializer or caller must fill to populate the
        /// list.
        /// </summary>
        public List<EmployeeGoalCollection> data { get; set; }
    }
}
