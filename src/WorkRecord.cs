/*
 * Holds one schedule entry: date and time text, a separate DateTime, a work-type code and a
 * description. SetDescription rebuilds the description from the date and time strings, and
 * WorkTypeDescription turns the numeric code into a display label.
 */
using System;

namespace TelreTo
{
    public class WorkRecord
    {
        public WorkRecord()
        {
            Date = "";
            StartTime = "";
            EndTime = "";
            WorkType = "";
            Description = "";
        }
        /// <summary>
        /// WorkDate is independent of the Date string. Setting one does not update the other.
        /// </summary>
        private DateTime _WorkDate;
        private string _Date;
        private string _StartTime;
        private string _EndTime;
        private string _WorkType;
        private string _Description;

        public string Date
        {
            get { return _Date; }
            set { _Date = value; }
        }
        public DateTime WorkDate
        {
            get { return _WorkDate; }
            set { _WorkDate = value; }
        }

        public string StartTime
        {
            get { return (_StartTime); }
            set { _StartTime = value; }
        }
        public string EndTime
        {
            get { return (_EndTime); }
            set { _EndTime = value; }
        }
        public string WorkType
        {
            get { return (_WorkType); }
            set { _WorkType = value; }
        }
        public string Description
        {
            get { return (_Description); }
            set { _Description = value; }
        }
        public void SetDescription()
        {
            // These DateTime.Now values do not survive, because TryParse overwrites its out
            // argument even when it fails. A failed parse shows DateTime.MinValue at 12:00 AM, not
            // the current time.
            DateTime dtWork = DateTime.Now;
            DateTime dtEnd = DateTime.Now;
            DateTime.TryParse(Date + " " + StartTime, out dtWork);
            DateTime.TryParse(Date + " " + EndTime, out dtEnd);
            // The date comes from the start time only. Example: StartTime "9:00" and EndTime
            // "17:30" produce the start's short date, then "9:00 AM to 5:30 PM".
            Description = dtWork.ToShortDateString() + " " + dtWork.ToString("h:mm tt") + " to " + dtEnd.ToString("h:mm tt");
        }
        public string WorkTypeDescription
        {
            get
            {
                // Codes are matched as exact strings, so "01", " 1", null or any code above "13"
                // falls through to "Not Defined".
                if (WorkType == "1") { return "Work"; }
                else if (WorkType == "2") { return "Off"; }
                else if (WorkType == "3") { return "Sick"; }
                else if (WorkType == "4") { return "Vacation"; }
                else if (WorkType == "5") { return "Leave of Absence"; }
                else if (WorkType == "6") { return "Maternity"; }
                else if (WorkType == "7") { return "No Show"; }
                else if (WorkType == "8") { return "Weather"; }
                else if (WorkType == "9") { return "Holiday"; }
                else if (WorkType == "10") { return "Bereavement"; }
                else if (WorkType == "11") { return "Accident"; }
                else if (WorkType == "12") { return "Entitlement"; }
                else if (WorkType == "13") { return "Other"; }
                else
                    return "Not Defined";
            }
        }
    }
}
