/*
 * Extends the Telerik Appointment with string fields for a booking's date and times, customer,
 * employee, service, contact details, two resource categories and appointment type.
 */
using Telerik.XamarinForms.Input;

namespace TelreTo.Models
{
    public class CustomAppointment : Appointment
    {
        /// <summary>
        /// Date and the two time fields are plain strings kept apart from any start and end values
        /// on the base Appointment, and nothing here keeps them in step.
        /// </summary>
        public string Date { get; set; }
        public string ApptStartTime { get; set; }
        public string ApptEndTime { get; set; }
        public string ApptDetailId { get; set; }
        public string Block { get; set; }
        public string Init { get; set; }
        public string Delay { get; set; }
        public string Comp { get; set; }
        public string CustomerId { get; set; }
        public string CustomerShort { get; set; }
        public string CustomerName { get; set; }
        public string EmployeeId { get; set; }
        public string CompanyId { get; set; }
        public string ServiceId { get; set; }
        public string ServiceName { get; set; }
        public string EmployeeName { get; set; }
        public string HomePhone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public string Retcode { get; set; }
        /// <summary>
        /// Resource categories come in numbered pairs, each id stored beside its display name.
        /// </summary>
        public string ResourceCatId1 { get; set; }
        public string ResourceCatName1 { get; set; }
        public string ResourceCatId2 { get; set; }
        public string ResourceCatName2 { get; set; }
        public string ApptTypeId { get; set; }
        public string ApptTypeName { get; set; }
        public string Phase { get; set; }

        /// <summary>
        /// Leaves every added property null until it is set.
        /// </summary>
        public CustomAppointment()
        {
        }
    }
}
