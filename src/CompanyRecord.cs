/*
 * Holds one signed-in company and employee context: identity strings, permission flags and booking
 * options, all as plain settable properties. The constructor gives most values a starting default.
 * Other code reads the record as a shared value, for example ReportResult.EmpColor compares its
 * EmployeeId with a report row's Id.
 */
namespace TelreTo
{
    public class CompanyRecord
    {
        public CompanyRecord()
        {
            // Identity and name strings start empty rather than null. The three Guid strings are
            // not set here, so they stay null until assigned.
            TenantId = "";
            CompanyId = "";
            CompanyName = "";
            Address = "";
            EmployeeId = "";
            EmployeeName = "";
            // SecClientAdd is the only Sec permission that starts granted. Every other Sec flag
            // set below starts false, so a new record denies those features until they are
            // switched on.
            SecClientAdd = true;
            SecClientListAccess = false;
            SecEmployeeListAccess = false;
            SecRetailListAccess = false;
            SecServiceListAccess = false;
            SecAppointments = false;
            SecClientPhoneNumbers = false;
            SecScheduleSingleEmployee = false;
            SecLoginAnyIPAddress = false;
            SecViewAllEmployeesOnReports = false;
            SecScheduleCreateBlocks = false;
            SecScheduleEditDeleteBlocks = false;
            SecScheduleCreateAppointments = false;
            SecScheduleEditDeleteAppointments = false;
            SecClientAddress = false;
            SecAllowAllSchedulesWhenOffSite = false;
            SecScheduleFullFunctionality = false;
            SecEmployeeSalesSheet = false;
            UseQualifiedServices = false;
            // The count starts at zero. No code in this class updates it.
            MatchingIPAddressesInList = 0;
            ErrorMessage = "";
            // Booking outside hours is the one scheduling option that defaults to allowed.
            // Work-schedule hours, double booking and enhanced reporting start off.
            AllowBookingOutsideHours = true;
            UseWorkScheduleHours = false;
            AllowDoubleBooking = false;
            AllowEnhancedReporting = false;
            IsPreferred = false;
            IsMedspa = false;
            SecClientNotesAccess = false;
            SecFormulaListAccess = false;
            SecTaskListAccess = false;
            HideDefaultAppointmentTypes = false;
            SecEmployeeGoalReport = false;
            SecMobileAppAllowLogin = false;
            SecMobileAppDisregardIP = false;
            IsUltimate = false;
        }

        /// <summary>
        /// The constructor does not assign these three, so they remain null until set.
        /// </summary>
        public string TenantGuid { get; set; }
        public string CompanyGuid { get; set; }
        public string EmployeeGuid { get; set; }
        public string TenantId { get; set; }
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// ReportResult.EmpColor compares this value with a report row's Id using exact string
        /// equality, so formatting must match for the row highlight to appear.
        /// </summary>
        public string EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public bool SecClientAdd { get; set; }
        public bool SecClientListAccess { get; set; }
        public bool SecEmployeeListAccess { get; set; }
        public bool SecRetailListAccess { get; set; }
        public bool SecServiceListAccess { get; set; }
        public bool SecAppointments { get; set; }
        public bool SecClientPhoneNumbers { get; set; }
        public bool SecScheduleSingleEmployee { get; set; }
        public bool SecLoginAnyIPAddress { get; set; }
        public bool SecViewAllEmployeesOnReports { get; set; }
        public bool SecClientAddress { get; set; }
        public bool SecAllowAllSchedulesWhenOffSite { get; set; }
        public bool SecEmployeeSalesSheet { get; set; }
        /// <summary>
        /// The constructor does not set BillingHold or BillingHoldDate, so they start as false and
        /// null.
        /// </summary>
        public bool BillingHold { get; set; }
        public bool UseQualifiedServices { get; set; }
        public string BillingHoldDate { get; set; }
        /// <summary>
        /// Integer count with a starting value of 0.
        /// </summary>
        public int MatchingIPAddressesInList { get; set; }
        /// <summary>
        /// Starts empty. No code in this class sets a message into it.
        /// </summary>
        public string ErrorMessage { get; set; }
        public bool AllowBookingOutsideHours { get; set; }
        public bool UseWorkScheduleHours { get; set; }
        public bool AllowDoubleBooking { get; set; }
        public bool AllowEnhancedReporting { get; set; }
        public bool IsPreferred { get; set; }
        public bool IsUltimate { get; set; }
        public bool IsMedspa { get; set; }
        public bool SecClientNotesAccess { get; set; }
        public bool SecFormulaListAccess { get; set; }
        public bool SecTaskListAccess { get; set; }
        public bool HideDefaultAppointmentTypes { get; set; }
        public bool SecEmployeeGoalReport { get; set; }
        public bool SecMobileAppAllowLogin { get; set; }
        public bool SecMobileAppDisregardIP { get; set; }
        public bool SecScheduleFullFunctionality { get; set; }
        public bool SecScheduleCreateBlocks { get; set; }
        public bool SecScheduleEditDeleteBlocks { get; set; }
        public bool SecScheduleCreateAppointments { get; set; }
        public bool SecScheduleEditDeleteAppointments { get; set; }
    }
}
