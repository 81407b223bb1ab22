/*
 * Holds one task's text fields and builds a one-line display string from its start date and name.
 * AssignedTo and StartDate are not set by the constructor, so they start null.
 */
using System;

namespace TelreTo
{
    public class TaskRecord
    {
        public TaskRecord()
        {
            CreatedOn = "";
            AssignDate = "";
            TaskName = "";
            TaskDetails = "";
        }
        public string AssignedTo { get; set; }
        public string CreatedOn { get; set; }
        public string AssignDate { get; set; }
        public string StartDate { get; set; }
        public string TaskName { get; set; }
        public string TaskDetails { get; set; }

        public string TaskDisplay 
        {
            get
            {
                DateTime d;
                // A null or unparseable StartDate leaves d at DateTime.MinValue, so the display
                // shows that date's short form before the task name.
                DateTime.TryParse(StartDate, out d);
                // The separator is a bar followed by two spaces.
                return d.ToShortDateString() + " |  " + TaskName;
            }
        }
    }
}
