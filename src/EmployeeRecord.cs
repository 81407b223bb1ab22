/*
 * Holds two kinds of employee data. EmployeeRecord stores contact details as strings, all starting
 * empty. EmployeeTime holds one open and close time pair as text, and its static helpers reduce a
 * list of pairs to the earliest opening time and the latest closing time as "HH:mm:ss". A time
 * that cannot be parsed is replaced by a sentinel that can never win the comparison, so blank
 * entries are skipped.
 */
using System;
using System.Collections.Generic;

namespace TelreTo
{
    public class EmployeeRecord
    {
        public EmployeeRecord()
        {
            // Every public string starts empty, not null, so a new record binds as blank fields.
            EmployeeId = "";
            FirstLast = "";
            FirstName = "";
            LastName = "";
            Address1 = "";
            Address2 = "";
            City = "";
            State = "";
            Postal = "";
            HomePhone = "";
            CellPhone = "";
            Email = "";
        }

        private string _EmployeeId;
        private string _FirstName;
        private string _LastName;
        private string _FirstLast;
        private string _Address1;
        private string _Address2;
        private string _City;
        private string _State;
        private string _Postal;
        private string _HomePhone;
        private string _CellPhone;
        private string _Email;

        public string EmployeeId
        {
            get { return _EmployeeId; }
            set { _EmployeeId = value; }
        }
        /// <summary>
        /// FirstLast is stored separately. It is not built from FirstName and LastName, so setting
        /// those leaves it unchanged.
        /// </summary>
        public string FirstLast
        {
            get { return (_FirstLast); }
            set { _FirstLast = value; }
        }
        public string FirstName
        {
            get { return (_FirstName); }
            set { _FirstName = value; }
        }
        public string LastName
        {
            get { return (_LastName); }
            set { _LastName = value; }
        }
        public string Address1
        {
            get { return (_Address1); }
            set { _Address1 = value; }
        }
        public string Address2
        {
            get { return (_Address2); }
            set { _Address2 = value; }
        }
        public string City
        {
            get { return (_City); }
            set { _City = value; }
        }
        public string State
        {
            get { return (_State); }
            set { _State = value; }
        }
        public string Postal
        {
            get { return (_Postal); }
            set { _Postal = value; }
        }
        public string HomePhone
        {
            get { return (_HomePhone); }
            set { _HomePhone = value; }
        }
        public string CellPhone
        {
            get { return (_CellPhone); }
            set { _CellPhone = value; }
        }
        public string Email
        {
            get { return (_Email); }
            set { _Email = value; }
        }
    }

    public class EmployeeTime
    {
        /// <summary>
        /// The empty default fails to parse in GetTime, so an employee with no times set is ignored
        /// by EarliestOpen and LatestClose.
        /// </summary>
        public string EmpOpenTime = "";
        public string EmpCloseTime = "";

        /// <summary>
        /// Normalises any parseable time text to 24-hour "HH:mm:ss", for example "9:30 PM" becomes
        /// "21:30:00". Parsing uses the current culture, and null or empty input fails the parse.
        /// </summary>
        public static string GetTime(string val, bool isEarly)
        {
            DateTime dt;
            if (DateTime.TryParse(val, out dt))
            {
                return dt.ToString("HH:mm:ss");
            }
            else
            {
                // On a failed parse, an open time becomes the latest possible value and a close
                // time becomes the earliest, so neither can beat a real time.
                if (isEarly) return "23:59:59";
                else return "00:00:00";
            }
        }

        public static string EarliestOpen(List<EmployeeTime> timesList)
        {
            // Anchoring every time to the same fixed day means only the time of day is compared.
            // An empty list returns "23:59:59".
            DateTime earliestTime = DateTime.Parse("2000-01-01 23:59:59");
            foreach (EmployeeTime cur in timesList)
            {
                // Example: opens "8:15", "" and "9:00 AM" become 08:15:00, 23:59:59 and 09:00:00,
                // and the method returns "08:15:00".
                if (DateTime.Parse("2000-01-01 " + GetTime(cur.EmpOpenTime, true)) < earliestTime)
                {
                    earliestTime = DateTime.Parse("2000-01-01 " + GetTime(cur.EmpOpenTime, true));
                }
            }
            return earliestTime.ToString("HH:mm:ss");
        }

        public static string LatestClose(List<EmployeeTime> timesList)
        {
            // Starts at midnight, so an empty list or a list of unparseable closing times returns
            // "00:00:00".
            DateTime latestTime = DateTime.Parse("2000-01-01 00:00:00");
            foreach (EmployeeTime cur in timesList)
            {
                // Example: closes "17:30" and "6 PM" give 17:30:00 and 18:00:00, and the method
                // returns "18:00:00".
                if (DateTime.Parse("2000-01-01 " + GetTime(cur.EmpCloseTime, false)) > latestTime)
                {
                    latestTime = DateTime.Parse("2000-01-01 " + GetTime(cur.EmpCloseTime, false));
                }
            }
            return latestTime.ToString("HH:mm:ss");
        }
    }
}
