namespace TelreTo
{
    /// <summary>
    /// A location's weekly opening hours and slot length. EmpOpenTime and EmpCloseTime hold the
    /// employees' earliest start and latest end, used instead of the opening hours when
    /// UseEmployeeSchedule is on.
    /// </summary>
    public class CalendarTime
    {
        public bool UseEmployeeSchedule { get; set; }
        public int ApptTimeSlot { get; set; }
        public string SunStart { get; set; }
        public string MonStart { get; set; }
        public string TueStart { get; set; }
        public string WedStart { get; set; }
        public string ThuStart { get; set; }
        public string FriStart { get; set; }
        public string SatStart { get; set; }
        public string SunClose { get; set; }
        public string MonClose { get; set; }
        public string TueClose { get; set; }
        public string WedClose { get; set; }
        public string ThuClose { get; set; }
        public string FriClose { get; set; }
        public string SatClose { get; set; }
        public string EmpOpenTime { get; set; }
        public string EmpCloseTime { get; set; }
    }
}
