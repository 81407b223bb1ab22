/*
 * Sends each request the app makes for clients, employees, appointments, blocks, tasks, notes,
 * formulas and reports, and turns each reply into models or a bool. Each method joins a command
 * tag and numbered param tags into one string, sends it through Settings.GetResponseData, and
 * reads an XML reply (for goals, JSON inside a root tag). Most methods first pass the reply to
 * GetErrorFromPacket; on a login or general error they return an empty list, a new
 * AppointmentLists or false, with the text in outError. The note, formula and client-save methods
 * read the success and error elements themselves. No state is kept here; Settings.gCompanyRecord
 * supplies the company id, the signed-in user's employee id and booking flags, so it must be
 * loaded before these methods are called.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Newtonsoft.Json;
using TelreTo.Models;

namespace TelreTo
{
    /// <summary>
    /// Holds no fields and every member is static, so calls depend on nothing but what Settings
    /// holds; the nested AppointmentLists type is the only type here that gets instances.
    /// </summary>
    public class WebRequests
    {
        /* Clients */
        public static List<ClientRecord> GetClientListFiltered(string searchTerm, out string outError)
        {
            // An out parameter must be set on every path; the empty string is the no-error value
            // that callers and the check below compare against.
            outError = "";
            // The trimmed term is sent as param1 after Settings.UrlEncode; a null searchTerm
            // throws here, before any request is made.
            string paramText = "<command>clientlistfiltered</command><param1>" + Settings.UrlEncode(searchTerm.Trim()) + "</param1>";
            string outResult = Settings.GetResponseData(paramText, true);

            // The error check comes before parsing so an error packet is never read as a record
            // list; on error an empty list, not null, is returned, so callers can bind the result
            // without a null check.
            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ClientRecord>();

            // Only children of the root named record become clients; other child elements are
            // skipped, and a root with no record children yields an empty list.
            XDocument xDoc = XDocument.Parse(outResult);
            var records = from record in
                              xDoc.Root.Elements("record")
                          select new ClientRecord()
                          {
                              // Each field passes the element itself, which is null when the reply
                              // lacks it, to Settings.CheckNull instead of reading .Value, which
                              // would throw on a missing element.
                              CustomerId = Settings.CheckNull(record.Element("customerid")),
                              FirstLast = Settings.CheckNull(record.Element("firstlast")),
                              FirstName = Settings.CheckNull(record.Element("firstname")),
                              LastName = Settings.CheckNull(record.Element("lastname")),
                              Address1 = Settings.CheckNull(record.Element("addr1")),
                              Address2 = Settings.CheckNull(record.Element("addr2")),
                              City = Settings.CheckNull(record.Element("city")),
                              State = Settings.CheckNull(record.Element("state")),
                              Postal = Settings.CheckNull(record.Element("zipcode")),
                              HomePhone = Settings.CheckNull(record.Element("homephone")),
                              CellPhone = Settings.CheckNull(record.Element("mobilephone")),
                              Email = Settings.CheckNull(record.Element("email")),
                          };
            // The query is deferred; ToList runs it once here, giving one ClientRecord per record
            // element in document order.
            return records.ToList<ClientRecord>();
        }

        /* Employees */
        public static List<EmployeeRecord> GetEmployeeListFiltered(string searchTerm, out string outError)
        {
            // Same request, error-check and parse sequence as GetClientListFiltered, with the
            // employeelistfiltered command and employeeid in place of customerid.
            outError = "";

            // The search term is trimmed before encoding, so leading or trailing spaces never
            // reach the server; a null term throws here.
            string paramText = "<command>employeelistfiltered</command><param1>" + Settings.UrlEncode(searchTerm.Trim()) + "</param1>";
            string outResult = Settings.GetResponseData(paramText, true);
         
            //check for errors first!
            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<EmployeeRecord>();

            XDocument xDoc = XDocument.Parse(outResult);
            var records = from record in
                              xDoc.Root.Elements("record")
                          select new EmployeeRecord()
                          {
                              EmployeeId = Settings.CheckNull(record.Element("employeeid")),
                              FirstLast = Settings.CheckNull(record.Element("firstlast")),
                              FirstName = Settings.CheckNull(record.Element("firstname")),
                              LastName = Settings.CheckNull(record.Element("lastname")),
                              Address1 = Settings.CheckNull(record.Element("addr1")),
                              Address2 = Settings.CheckNull(record.Element("addr2")),
                              City = Settings.CheckNull(record.Element("city")),
                              State = Settings.CheckNull(record.Element("state")),
                              Postal = Settings.CheckNull(record.Element("zipcode")),
                              HomePhone = Settings.CheckNull(record.Element("homephone")),
                              CellPhone = Settings.CheckNull(record.Element("mobilephone")),
                              Email = Settings.CheckNull(record.Element("email")),
                          };
            return records.ToList<EmployeeRecord>();
        }

        /// <summary>
        /// Creates or updates one appointment in a single addupdateappointment call. ApptDetailId
        /// goes out both as param11 and param18, and the comment on param18 ties new versus update
        /// to that id. Returns true only when the reply holds the exact success element.
        /// </summary>
        public static bool AddUpdateAppointment(CustomAppointment appointment, out string outError)
        {
            // Date and time are split: param1 is yyyy-MM-dd and param2 is HH:mm plus a literal
            // :00, so seconds are always sent as zero; a start of 2017-07-01 19:30:45 goes out as
            // 2017-07-01 and 19:30:00. Params 12 to 14 are company booking flags from
            // Settings.gCompanyRecord, sent through ToString without UrlEncode, and param17 is the
            // signed-in user's employee id.
            outError = "";

            // addupdateappointment
            //Param 1:      Date	(2017 - 07 - 01)
            //Param 2:      Time	19:30:00
            //Param 3:      companyid
            //Param 4:      customerid
            //Param 5:      employeeid
            //Param 6:      serviceid
            //Param 7:      init	(min)
            //Param 8:      delay	(min)
            //Param 9:      comp	(min)
            //Param 10:     notes
            //Param 11:     apptdetailid
            //Param 12:     Calendar_AllowBookingOutsideHours
            //Param 13:     Employees_ScheduledWorkHours
            //Param 14:     Employee_ApptBookings
            //Param 15:     ResourceCatId1
            //Param 16:     ResourceCatId2
            //Param 17:     userid
            //Param 18:     reservationId	0
            //Param 19:     ApptTypeId
            string paramText = "<command>addupdateappointment</command>" +
                                "<param1>" + Settings.UrlEncode(appointment.StartDate.ToString("yyyy-MM-dd")) + "</param1>" +
                                "<param2>" + Settings.UrlEncode(appointment.StartDate.ToString("HH:mm") + ":00") + "</param2>" +
                                "<param3>" + Settings.UrlEncode(appointment.CompanyId) + "</param3>" +
                                "<param4>" + Settings.UrlEncode(appointment.CustomerId) + "</param4>" +
                                "<param5>" + Settings.UrlEncode(appointment.EmployeeId) + "</param5>" +
                                "<param6>" + Settings.UrlEncode(appointment.ServiceId) + "</param6>" +
                                "<param7>" + Settings.UrlEncode(appointment.Init.ToString()) + "</param7>" +
                                "<param8>" + Settings.UrlEncode(appointment.Delay.ToString()) + "</param8>" +
                                "<param9>" + Settings.UrlEncode(appointment.Comp.ToString()) + "</param9>" +
                                "<param10>" + Settings.UrlEncode(appointment.Notes) + "</param10>" +
                                "<param11>" + Settings.UrlEncode(appointment.ApptDetailId) + "</param11>" +
                      
                                "<param12>" + Settings.gCompanyRecord.AllowBookingOutsideHours.ToString() + "</param12>" +
                                "<param13>" + Settings.gCompanyRecord.UseWorkScheduleHours.ToString() + "</param13>" +
                                "<param14>" + Settings.gCompanyRecord.AllowDoubleBooking.ToString() + "</param14>" +
                                "<param15>" + Settings.UrlEncode(appointment.ResourceCatId1) + "</param15>" +
                                "<param16>" + Settings.UrlEncode(appointment.ResourceCatId2) + "</param16>" +

                                "<param17>" + Settings.UrlEncode(Settings.gCompanyRecord.EmployeeId) + "</param17>" +   // User ID
                                "<param18>" + Settings.UrlEncode(appointment.ApptDetailId) + "</param18>" + // 0 for new, > 0 for Update
                                "<param19>" + Settings.UrlEncode(appointment.ApptTypeId) + "</param19>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return false;

            // Success needs the exact text <success>1</success> somewhere in the reply. A reply
            // with no error and any other success value returns false while outError stays empty,
            // so callers cannot judge the outcome from outError alone.
            if (outResult.IndexOf("<success>1</success>") > -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Deletes by appointment detail id, with empId as param2; both values are placed into the
        /// fragment as they are, without UrlEncode.
        /// </summary>
        public static bool CancelAppointment(int apptDetailId, string empId, out string outError)
        {
            outError = "";

            //delete appointment
            //param1: apptDetailId
            //param2: User Employee ID
            string paramText = "<command>deleteappointment</command>" +
                                "<param1>" + apptDetailId.ToString() + "</param1>" +
                                "<param2>" + empId + "</param2>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            // There is no success-element check here: any reply without a login or general error
            // counts as cancelled.
            return outError == "";
        }

        /// <summary>
        /// Writes a block of time for one employee on StartDate's day. The date comes only from
        /// StartDate and param5 takes only the time of EndDate, so a block from 09:00 to 10:30 on
        /// 2017-07-01 is sent as 2017-07-01, 09:00:00 and 10:30:00, whatever date EndDate itself
        /// holds.
        /// </summary>
        public static bool AddUpdateBlock(CustomAppointment appointment, int apptTimeSlot, out string outError)
        {
            // Notes pass through Settings.CleanString before UrlEncode here, a step
            // AddUpdateAppointment does not take; apptTimeSlot is sent as plain integer text.
            outError = "";

            //addblock
            //Param 1:      companyId
            //Param 2:      employeeId
            //Param 3:      date
            //Param 4:      starttime
            //Param 5:      endtime
            //Param 6:      notes
            //Param 7:      ApptTimeSlot	Calendar_TimeSlot
            //Param 8:      apptdetailId
            string paramText = "<command>addblock</command>" +
                                "<param1>" + Settings.UrlEncode(appointment.CompanyId) + "</param1>" +
                                "<param2>" + Settings.UrlEncode(appointment.EmployeeId) + "</param2>" +
                                "<param3>" + Settings.UrlEncode(appointment.StartDate.ToString("yyyy-MM-dd")) + "</param3>" +
                                "<param4>" + Settings.UrlEncode(appointment.StartDate.ToString("HH:mm") + ":00") + "</param4>" +
                                "<param5>" + Settings.UrlEncode(appointment.EndDate.ToString("HH:mm") + ":00") + "</param5>" +
                                "<param6>" + Settings.UrlEncode(Settings.CleanString(appointment.Notes)) + "</param6>"+
                                "<param7>" + apptTimeSlot.ToString() + "</param7>" +
                                "<param8>" + Settings.UrlEncode(appointment.ApptDetailId) + "</param8>";

            string outResult = Settings.GetResponseData(paramText, true);
            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return false;

            // Same success rule as AddUpdateAppointment: false with an empty outError when the
            // exact success text is absent.
            if (outResult.IndexOf("<success>1</success>") > -1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Creates a task from the signed-in user (param1) for task.AssignedTo in the current
        /// company. TaskName and TaskDetails are trimmed, so either being null throws before the
        /// request is sent.
        /// </summary>
        public static bool AddTask(TaskRecord task, out string outError)
        {
            outError = "";
            // AssignedTo is inserted without UrlEncode, while the user id, name, details and
            // company id are encoded.
            string paramText = "<command>addtask</command>" +
                                "<param1>" + Settings.UrlEncode(Settings.gCompanyRecord.EmployeeId) + "</param1>" +      // User ID string  
                                "<param2>" + task.AssignedTo + "</param2>" +
                                "<param3>" + Settings.UrlEncode(task.TaskName.Trim()) + "</param3>" +
                                "<param4>" + Settings.UrlEncode(task.TaskDetails.Trim()) + "</param4>" +
                                "<param5>" + Settings.UrlEncode(Settings.gCompanyRecord.CompanyId) + "</param5>";

            string outResult = Settings.GetResponseData(paramText, true);
            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return false;

            // Success is only the literal "<success>1</success>", as for appointments.
            if (outResult.IndexOf("<success>1</success>") > -1)
                return true;
            else
                return false;
        }

        /* Reports */
        public static List<ReportResult> GetDailySalesTotals(bool isBusiness, string startDate, string employeeId, out string outError)
        {
            outError = "";

            // One method serves both reports: isBusiness selects the whole-business totals
            // command, otherwise the per-employee one. Both take the same two params, sent without
            // UrlEncode.
            string command = isBusiness ? "reportsalontotals" : "reportemployeetotals";

            //param1: start date
            //param2: employeeid. when business it must be "All"
            string paramText = "<command>" + command + "</command>" +
                                "<param1>" + startDate + "</param1>" +
                                "<param2>" + employeeId + "</param2>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ReportResult>();

            // Parsing lives in ProcessSalesTotalsData so a reply string can be turned into rows
            // without making a request.
            return ProcessSalesTotalsData(outResult);
        }

        /// <summary>
        /// Flattens each record into six ReportResult rows: three money rows tagged M (Retail,
        /// Service, Gift) and three count rows tagged C (Clients, Services Scheduled, Prebooks).
        /// Two record elements give twelve rows in that order, and a reply with none gives an empty
        /// list.
        /// </summary>
        public static List<ReportResult> ProcessSalesTotalsData(string responseString)
        {
            List<ReportResult> totals = new List<ReportResult>();

            // Uses XmlDocument rather than XDocument; LoadXml throws on malformed text, and
            // nothing in this method catches it.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(responseString);

            // Only direct children of the document element are walked, so records nested deeper
            // are not found.
            foreach (XmlNode xn in doc.DocumentElement.ChildNodes)
            {
                // The name check skips any child that is not a record element, including
                // whitespace or comment nodes.
                if (xn.Name == "record")
                {
                    // xn[name] is null when a child is absent, so every record must carry all six
                    // elements. Money values go through Settings.ConvertToDoubleSafe and F2, so a
                    // parsed 12.5 shows as 12.50, with the current culture's decimal mark.
                    totals.Add(new ReportResult("M", "Retail", Settings.ConvertToDoubleSafe(xn["retail"].InnerText.ToString()).ToString("F2"), "0", "0"));
                    totals.Add(new ReportResult("M", "Service", Settings.ConvertToDoubleSafe(xn["service"].InnerText.ToString()).ToString("F2"), "0", "0"));
                    totals.Add(new ReportResult("M", "Gift", Settings.ConvertToDoubleSafe(xn["gift"].InnerText.ToString()).ToString("F2"), "0", "0"));

                    // Count values are copied as raw inner text, neither parsed nor formatted.
                    totals.Add(new ReportResult("C", "Clients", xn["clientstoday"].InnerText, "0", "0"));
                    totals.Add(new ReportResult("C", "Services Scheduled", xn["servicesscheduled"].InnerText, "0", "0"));
                    totals.Add(new ReportResult("C", "Prebooks", xn["prebooks"].InnerText, "0", "0"));
                }
            }

            return totals;
        }

        /// <summary>
        /// Fetches one employee's goal figures for a date range and company; the four params go out
        /// without UrlEncode.
        /// </summary>
        public static List<GoalReportRow> GetEmployeeGoals(string startDate, string endDate, string employeeId, string companyId, out string outError)
        {
            outError = "";

            //command: getemployeegoals
            //param1: start <- startDate
            //param2: end <- endDate
            //param3: employeeid <- employeeId
            //param4: companyid <- companyId
            string paramText = "<command>getemployeegoals</command>" +
                                "<param1>" + startDate + "</param1>" +
                                "<param2>" + endDate + "</param2>" +
                                "<param3>" + employeeId + "</param3>" +
                                "<param4>" + companyId + "</param4>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<GoalReportRow>();

            return ProcessEmployeeGoalsData(outResult);
        }

        /// <summary>
        /// Turns the goals reply into display rows. Each row is built from a running id, a label, a
        /// section heading, then the actual value, the plan value and the percent to goal.
        /// </summary>
        public static List<GoalReportRow> ProcessEmployeeGoalsData(string responseString)
        {
            // The reply is JSON wrapped in a root element, so both root tags are stripped before
            // Json.NET reads it as an array. Text that is not a JSON array makes DeserializeObject
            // throw, and a JSON null gives a null array.
            EmployeeGoalCollection[] response = JsonConvert.DeserializeObject<EmployeeGoalCollection[]>(responseString.Replace("<root>","").Replace("</root>", ""));
            List<GoalReportRow> goals = new List<GoalReportRow>();

            // Only the first collection is used and later array entries are ignored; a null or
            // empty array yields an empty list.
            if (response != null && response.Count() > 0)
            {
                // id is incremented after each Add, so rows are numbered 0, 1, 2 and so on in the
                // order added, across all sections.
                var id = 0;
                // Plan must be non-null in either branch, since its fields are read directly.
                if (response[0].Plan.PlanType == 0) // PlanType = 0 for Retail Only Format
                {
                    // The F format uses the culture's default number of decimals and a literal %
                    // is appended; counts such as GiftCertsSold use plain ToString.
                    goals.Add(new GoalReportRow(id++, "RTS %", "GENERAL GOALS", response[0].RTSPercent.ToString("F") + "%", response[0].Plan.RTSPercent.ToString("F") + "%", response[0].RTSPercentPercentToGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Prebook %", "GENERAL GOALS", response[0].PrebookPercent.ToString("F") + "%", response[0].Plan.PrebookPercent.ToString("F") + "%", response[0].PrebookPercentPercentOfGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Gift Certificates Sold", "GENERAL GOALS", response[0].GiftCertsSold.ToString(), response[0].Plan.GiftCertsSold.ToString(), response[0].GiftCertsSoldPercentOfGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Referrals by Front Desk", "GENERAL GOALS", response[0].ReferralsByFrontDesk.ToString(), response[0].Plan.ReferralsByFrontDesk.ToString(), response[0].ReferralsByFrontDeskPercentOfGoal.ToString("F") + "%"));
                }
                else // PlanType = 1 for Service Format
                {
                    // Service format: nine general rows, then optional guest-building and
                    // service-sales rows, then four retail rows. With two appointment-type goals
                    // and three service-type goals that is 9+2+3+4 = 18 rows, ids 0 to 17.
                    goals.Add(new GoalReportRow(id++, "Total Guest Count", "GENERAL GOALS", response[0].TotalGuests.ToString(), response[0].Plan.TotalGuests.ToString(), response[0].TotalGuestsPercentToGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Avg Ticket (service)", "GENERAL GOALS", response[0].AverageServiceTicketAmount.ToString("F2"), response[0].Plan.AverageServiceTicketAmount.ToString("F2"), response[0].AverageServiceTicketAmountPercentOfGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Total Service Dollars", "GENERAL GOALS", response[0].TotalService.ToString("F2"), response[0].Plan.ServiceDollarAmount.ToString("F2"), response[0].TotalServicePercentToGoal.ToString("F2") + "%"));
                    // Daily rows have no plan or percent, so those two columns are empty strings.
                    goals.Add(new GoalReportRow(id++, "Daily Service Sales", "GENERAL GOALS", response[0].DailyServiceSales.ToString("F2"), "", ""));
                    goals.Add(new GoalReportRow(id++, "Number of Prebooks", "GENERAL GOALS", response[0].PrebooksNeeded.ToString(), response[0].Plan.PrebooksNeeded.ToString(), response[0].PrebooksNeededPercentToGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Guests Per Day", "GENERAL GOALS", response[0].GuestsPerDay.ToString(), "", ""));
                    goals.Add(new GoalReportRow(id++, "Prebook %", "GENERAL GOALS", response[0].ServicePrebookPercent.ToString("F2"), response[0].Plan.ServicePrebookPercent.ToString("F2"), response[0].ServicePrebookPercentPercentOfGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Retail Units/Guest", "GENERAL GOALS", response[0].RetailUnitPerGuest.ToString(), response[0].Plan.RetailUnitsPerGuest.ToString(), response[0].RetailUnitsPerGuestToGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Avg Dollars/Day", "GENERAL GOALS", response[0].AverageDollarsPerDay.ToString("F2"), response[0].Plan.AverageDollarsPerDay.ToString("F2"), response[0].AverageDollarsPerDayToGoal.ToString("F") + "%"));

                    // Each appointment-type goal adds one GUEST BUILDING row in received order; a
                    // null or empty collection adds none.
                    if (response[0].ApptTypeGoals != null && response[0].ApptTypeGoals.Count() > 0)
                    {
                        foreach (ApptTypeGoals ApptGoal in response[0].ApptTypeGoals)
                        {
                            goals.Add(new GoalReportRow(id++, ApptGoal.ApptTypeName, "GUEST BUILDING", ApptGoal.ActualAmount.ToString(), ApptGoal.GoalAmount.ToString(), ApptGoal.PercentToGoal.ToString("F") + "%"));
                        }
                    }

                    // Service-type goals follow under SERVICE SALES with the same null-or-empty
                    // rule.
                    if (response[0].ServiceTypeGoals != null && response[0].ServiceTypeGoals.Count() > 0)
                    {
                        foreach (ServiceTypeGoals ServiceGoal in response[0].ServiceTypeGoals)
                        {
                            goals.Add(new GoalReportRow(id++, ServiceGoal.ServiceTypeName, "SERVICE SALES", ServiceGoal.ActualAmount.ToString(), ServiceGoal.GoalAmount.ToString(), ServiceGoal.PercentToGoal.ToString("F") + "%"));
                        }
                    }

                    // Retail rows always close the service format, after any per-type rows.
                    goals.Add(new GoalReportRow(id++, "Total Retail Dollars", "RETAIL SALES", response[0].TotalRetail.ToString("F2"), response[0].Plan.RetailDollarAmount.ToString("F2"), response[0].TotalRetailPercentToGoal.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Daily Retail Sales", "RETAIL SALES", response[0].DailyRetailSales.ToString("F2"), "", ""));
                    goals.Add(new GoalReportRow(id++, "Retail to Service %", "RETAIL SALES", response[0].RTSPercentServiceProvider.ToString("F"), response[0].Plan.RTSPercentServiceProvider.ToString("F"), response[0].RTSPercentPercentToGoalServiceProvider.ToString("F") + "%"));
                    goals.Add(new GoalReportRow(id++, "Retail Dollars/Guest", "RETAIL SALES", response[0].RetailDollarPerGuest.ToString("F2"), response[0].Plan.RetailDollarPerGuest.ToString("F2"), response[0].RetailDollarPerGuestPercentToGoal.ToString("F") + "%"));
                }
            }

            return goals;
        }

        /// <summary>
        /// Requests one statistic over two date ranges, older and newer, either as totals (TOTALS)
        /// or per user (USERS). All values are concatenated without UrlEncode.
        /// </summary>
        public static List<ReportResult> GetReportTotals(bool isTotals, string stat, string period, string oldStartDate, string oldEndDate, string newStartDate, string newEndDate, string employeeId, out string outError)
        {
            outError = "";

            string paramText = "<command>getreportstat</command>" +
                                "<param1>" + stat + "</param1>" +
                                "<param2>" + period + "</param2>" +
                                "<param3>" + (isTotals? "TOTALS" : "USERS") + "</param3>" +
                                "<param4>" + oldStartDate + "</param4>" +
                                "<param5>" + oldEndDate + "</param5>" +
                                "<param6>" + newStartDate + "</param6>" +
                                "<param7>" + newEndDate + "</param7>" +
                                "<param8>" + employeeId + "</param8>"; //If it is not AdminUser, the UserID. Else, this param is ignored.

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ReportResult>();

            // The stat codes PB, NS and NC are formatted with N0, with no decimals and with group
            // separators; every other stat is formatted with two decimals.
            return ProcessReportTotalsData(stat == "PB" || stat == "NS" || stat == "NC", outResult);
        }

        /// <summary>
        /// Builds one row per record, holding its employee name and id, the current and older
        /// values, and the percent change between them.
        /// </summary>
        public static List<ReportResult> ProcessReportTotalsData(bool isInteger, string responseString)
        {
            List<ReportResult> results = new List<ReportResult>();

            // The root tag is renamed to result, and Elements("result") on the document yields the
            // root itself; a reply whose root is neither root nor result produces no rows. Each
            // record must have empname, empid, currentvalue and oldervalue, since .Value on a
            // missing element throws.
            results = (from XElement xml in
                           XDocument.Parse(responseString.Replace("<root>","<result>").Replace("</root>", "</result>")).Elements("result").Elements("record")
                       select new ReportResult()
                       {
                           Description = xml.Element("empname").Value,
                           Id = xml.Element("empid").Value,
                           CurrentValue = Settings.ConvertToDoubleSafe(xml.Element("currentvalue").Value).ToString(isInteger ? "N0": "F2"),
                           OlderValue = Settings.ConvertToDoubleSafe(xml.Element("oldervalue").Value).ToString(isInteger ? "N0" : "F2")
                       }).ToList();

            // The percent is computed from the formatted strings, parsed back through
            // Settings.ConvertToDoubleSafe, so it works on the rounded values.
            foreach (ReportResult item in results)
            {
                // Equal formatted values short-circuit to 0.0 %, which also covers 0 against 0,
                // where the division would give NaN.
                if (item.CurrentValue == item.OlderValue)
                {
                    item.PctOfValue = "0.0 %";
                }
                else
                {
                    // The change is (current − older) / older × 100 with format 0.##: older 200
                    // and current 250 give 25 %, and older 300 and current 200 give -33.33 %.
                    item.PctOfValue = (DivideSafe(((Settings.ConvertToDoubleSafe(item.CurrentValue) - Settings.ConvertToDoubleSafe(item.OlderValue))), Settings.ConvertToDoubleSafe(item.OlderValue)) * 100).ToString("0.##") + " %";
                }

                // An older value of 0 with a different current value makes the double division
                // give infinity instead of throwing; when the formatted text spells it out, this
                // check shows n/a.
                if (item.PctOfValue.ToLower().Contains("infinity"))
                {
                    item.PctOfValue = "n/a";
                }
            }

            return results;
        }

        /// <summary>
        /// Returns num / den and falls back to 0 only if the division throws; with doubles a zero
        /// den gives infinity, or NaN for 0/0, rather than an exception.
        /// </summary>
        private static double DivideSafe(double num, double den)
        {
            double itemValue = 0;
            try { itemValue = num / den; }
            catch { }
            return itemValue;
        }

        /* Appointments */

        public static List<ApptTypeRecord> GetAppointmentTypes(out string outError)
        {
            outError = "";

            //Param: no param
            string paramText = "<command>calappointmenttypes</command>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ApptTypeRecord>();

            // Server-defined types come first, in document order, each built from appttypeid and
            // description.
            List<ApptTypeRecord> apptTypes = (from XElement xml in
                          XDocument.Parse(outResult).Root.Elements("record")
                                              select new ApptTypeRecord()
                                              {
                                                  ApptTypeId = Settings.CheckNull(xml.Element("appttypeid")),
                                                  Description = Settings.CheckNull(xml.Element("description"))
                                              }).ToList<ApptTypeRecord>();

            //Add default appointment types
            if (!Settings.gCompanyRecord.HideDefaultAppointmentTypes)
            {
                // Unless the company hides them, four built-in types with ids 1 to 4 are appended
                // after the server's types.
                apptTypes.Add(new ApptTypeRecord("1", "New Client", "True", "1"));
                apptTypes.Add(new ApptTypeRecord("2", "Shop Client", "True", "2"));
                apptTypes.Add(new ApptTypeRecord("3", "Repeat/Request", "True", "3"));
                apptTypes.Add(new ApptTypeRecord("4", "Referral", "True", "4"));
            }

            // On success a Clear Selection entry with an empty id is always added last, so the
            // list has at least one item; the error path returns an empty list without it.
            ApptTypeRecord other = new ApptTypeRecord();
            other.ApptTypeId = "";
            other.Description = "- Clear Selection -";
            apptTypes.Add(other);

            return apptTypes;
        }

        /// <summary>
        /// Same shape as GetAppointmentTypes, for resource categories filtered by the trimmed
        /// search term: server records first, then a Clear Selection entry with an empty
        /// ApptResourceCatId.
        /// </summary>
        public static List<ResourceCategoryRecord> GetResourceList(string searchTerm, out string outError)
        {
            outError = "";

            //get the list of Resources
            string paramText = "<command>resourcecatlist</command><param1>" + Settings.UrlEncode(searchTerm.Trim()) + "</param1>";
            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ResourceCategoryRecord>();

            List<ResourceCategoryRecord> resources = (from XElement xml in
                           XDocument.Parse(outResult).Root.Elements("record")
                                                      select new ResourceCategoryRecord()
                                                      {
                                                          ApptResourceCatId = Settings.CheckNull(xml.Element("apptresourcecatid")),
                                                          Description = Settings.CheckNull(xml.Element("description"))
                                                      }).ToList<ResourceCategoryRecord>();

            ResourceCategoryRecord other = new ResourceCategoryRecord();
            other.ApptResourceCatId = "";
            other.Description = "- Clear Selection -";
            resources.Add(other);

            return resources;
        }

        /// <summary>
        /// Lists services for a company and employee; param1 carries the company's
        /// UseQualifiedServices setting as text, and param2 the company id from
        /// Settings.gCompanyRecord.
        /// </summary>
        public static List<ServiceRecord> GetServiceList(string searchTerm, string employeeId, out string outError)
        {
            outError = "";

            //get the list of services
            //Param 1:      Calendar_ QualifiedServices
            //Param 2:      companyId
            //Param 3:      userId 
            //param 4:      searchTerm
            string paramText = "<command>servicelist</command>";
            //param1
            paramText += "<param1>" + Settings.UrlEncode(Settings.gCompanyRecord.UseQualifiedServices.ToString()) + "</param1>";
            //param2
            paramText += "<param2>" + Settings.UrlEncode(Settings.gCompanyRecord.CompanyId) + "</param2>";
            //param3
            if (employeeId.Trim() != "")
            {
                paramText += "<param3>" + Settings.UrlEncode(employeeId) + "</param3>";
            }
            else
            {
                // Fallback for a blank or whitespace-only employeeId: the signed-in user's id from
                // Settings.gCompanyRecord, inserted without UrlEncode. A null employeeId throws at
                // the Trim check instead of reaching either branch.
                paramText += "<param3>" + Settings.gCompanyRecord.EmployeeId + "</param3>";
            }
            //param4
            paramText += "<param4>" + Settings.UrlEncode(searchTerm) + "</param4>";

            // Unlike the client, employee and resource searches, searchTerm is sent here
            // untrimmed.
            string outResult = Settings.GetResponseData(paramText, true);
         
            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ServiceRecord>();

            List<ServiceRecord> services = (from XElement xml in
                           XDocument.Parse(outResult).Root.Elements("record")
                                            select new ServiceRecord()
                                            {
                                                // The ten columns sprice1 to sprice10 map to Price
                                                // through Price10; the timing values and both
                                                // resource categories are copied as text.
                                                InvMasterId = Settings.CheckNull(xml.Element("invmasterid")),
                                                Description = Settings.CheckNull(xml.Element("description")),
                                                InventoryShort = Settings.CheckNull(xml.Element("itemid")),
                                                Price = Settings.CheckNull(xml.Element("sprice1")),
                                                Price2 = Settings.CheckNull(xml.Element("sprice2")),
                                                Price3 = Settings.CheckNull(xml.Element("sprice3")),
                                                Price4 = Settings.CheckNull(xml.Element("sprice4")),
                                                Price5 = Settings.CheckNull(xml.Element("sprice5")),
                                                Price6 = Settings.CheckNull(xml.Element("sprice6")),
                                                Price7 = Settings.CheckNull(xml.Element("sprice7")),
                                                Price8 = Settings.CheckNull(xml.Element("sprice8")),
                                                Price9 = Settings.CheckNull(xml.Element("sprice9")),
                                                Price10 = Settings.CheckNull(xml.Element("sprice10")),
                                                Init = Settings.CheckNull(xml.Element("inittime")),
                                                Delay = Settings.CheckNull(xml.Element("delaytime")),
                                                Complete = Settings.CheckNull(xml.Element("comptime")),
                                                ResourceCat1Id = Settings.CheckNull(xml.Element("cat1id")),
                                                ResourceCat2Id = Settings.CheckNull(xml.Element("cat2id")),
                                                ResourceCat1Name = Settings.CheckNull(xml.Element("cat1name")),
                                                ResourceCat2Name = Settings.CheckNull(xml.Element("cat2name"))
                                            }).ToList<ServiceRecord>();

            return services;
        }

        public static List<ProductRecord> GetProductList(string searchTerm, out string outError)
        {
            outError = "";

            //get the list of products
            //command = <command>productlist</command>
            //param1 = search term
            //param2 = companyid
            string paramText = "<command>productlist</command>" +
                                "<param1>" + Settings.UrlEncode(searchTerm) + "</param1>" +
								"<param2>" + Settings.UrlEncode(Settings.gCompanyRecord.CompanyId) + "</param2>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ProductRecord>();

            List<ProductRecord> products = (from XElement xml in
                           XDocument.Parse(outResult).Root.Elements("record")
                                            select new ProductRecord()
                                            {
                                                // Unlike the other lists, this reads .Value
                                                // directly, so every product record must contain
                                                // invmasterid, itemid, description and price, or the
                                                // query throws when ToList runs.
                                                InvMasterId = xml.Element("invmasterid").Value,
                                                InventoryShort = xml.Element("itemid").Value,
                                                Description = xml.Element("description").Value,
                                                Price = xml.Element("price").Value
                                            }).ToList<ProductRecord>();

            return products;
        }

        public static List<TaskRecord> GetTaskList(out string outError)
        {
            outError = "";

            // Tasks are fetched for the signed-in user only, taken from Settings.gCompanyRecord;
            // the method takes no user argument.
            string paramText = "<command>tasklist</command>" +
                                "<param1>" + Settings.UrlEncode(Settings.gCompanyRecord.EmployeeId) + "</param1>";	//userId

            string outResult = Settings.GetResponseData(paramText, true);
            

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<TaskRecord>();

            List<TaskRecord> tasks = (from XElement xml in
                           XDocument.Parse(outResult).Root.Elements("record")
                                           select new TaskRecord()
                                           {
                                               CreatedOn = Settings.CheckNull(xml.Element("createdon")),
                                               AssignDate = Settings.CheckNull(xml.Element("assigndate")),
                                               TaskName = Settings.CheckNull(xml.Element("taskname")),
                                               TaskDetails = Settings.CheckNull(xml.Element("taskdetails")),
                                               StartDate = Settings.CheckNull(xml.Element("startdate")),
                                               AssignedTo = Settings.CheckNull(xml.Element("assignedemployeeid"))
                                           }).ToList<TaskRecord>();

            return tasks;
        }

        public static List<WorkRecord> GetWorkHours(string dateString, out string outError)
        {
            outError = "";

            // param1 is dateString as given and param2 is the signed-in user's employee id.
            string paramText = "<command>worklist</command>" +
                                "<param1>" + Settings.UrlEncode(dateString) + "</param1>" +
                                "<param2>" + Settings.UrlEncode(Settings.gCompanyRecord.EmployeeId) + "</param2>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<WorkRecord>();

            // <record>
            //     <workday>2016-11-25</workday>
            //     <beginday>09:15:00</beginday>
            //     <endday>17:15:00</endday>
            //     <worktype>WRK</worktype>
            // </record>
            List<WorkRecord> work = (from XElement xml in 
                                         XDocument.Parse(outResult).Root.Elements("record")
                                     select new WorkRecord()
                                     {
                                         // workday is read twice: parsed into WorkDate through
                                         // ConvertStringToDate and kept as raw text in Date, so an
                                         // unparsable day keeps its text while WorkDate falls back
                                         // to DateTime.MinValue.
                                         WorkDate = ConvertStringToDate(Settings.CheckNull(xml.Element("workday"))),
                                         Date = Settings.CheckNull(xml.Element("workday")),
                                         StartTime = Settings.CheckNull(xml.Element("beginday")),
                                         EndTime = Settings.CheckNull(xml.Element("endday")),
                                         WorkType = Settings.CheckNull(xml.Element("worktype"))
                                     }).ToList<WorkRecord>();

            // SetDescription runs once per record after ToList, when all of that record's fields
            // are already filled.
            foreach (var workDay in work)
            {
                workDay.SetDescription();
            }

            return work;
        }

        /// <summary>
        /// Parses with the current culture; on failure TryParse leaves result at DateTime.MinValue,
        /// which is returned instead of throwing.
        /// </summary>
        private static DateTime ConvertStringToDate(string dateString)
        {
            DateTime result = new DateTime();
            DateTime.TryParse(dateString, out result);

            return result;
        }

        public static List<ClientNoteRecord> GetClientNotes(string customerId, out string outError)
        {
            outError = "";

            // customerId is trimmed before encoding, so a null id throws before the request is
            // made.
            string paramText = "<command>noteslist</command><param1>" + Settings.UrlEncode(customerId.Trim()) + "</param1>";
            string outResult = Settings.GetResponseData(paramText, true);
                      
            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<ClientNoteRecord>();
            
            List<ClientNoteRecord> notes = (from XElement xml in
                           XDocument.Parse(outResult).Root.Elements("record")
                                            select new ClientNoteRecord()
                                            {
                                                // Notes arrive with HTML line breaks; the three
                                                // spellings <br>, <br /> and <br/> become newlines,
                                                // so a<br/>b shows as a and b on two lines. Matching
                                                // is case-sensitive, so <BR> is kept as it is.
                                                CreatedOn = Settings.CheckNull(xml.Element("createdon")),
                                                Notes = Settings.CheckNull(xml.Element("notes")).Replace("<br>", "\n").Replace("<br />", "\n").Replace("<br/>", "\n")
                                            }).ToList<ClientNoteRecord>();

            return notes;
        }

        public static List<FormulaRecord> GetClientFormulas(string customerId, out string outError)
        {
            outError = "";

            string paramText = "<command>formulalist</command><param1>" + Settings.UrlEncode(customerId.Trim()) + "</param1>";
            string outResult = Settings.GetResponseData(paramText, true);
            
            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new List<FormulaRecord>();

            // Formula records map servicedate, description and formulaspecs one to one, with each
            // element passed to Settings.CheckNull as in the other lists.
            List<FormulaRecord> formulas = (from XElement xml in
                           XDocument.Parse(outResult).Root.Elements("record")
                                           select new FormulaRecord()
                                           {
                                               ServiceDate = Settings.CheckNull(xml.Element("servicedate")),
                                               Description = Settings.CheckNull(xml.Element("description")),
                                               FormulaSpecs = Settings.CheckNull(xml.Element("formulaspecs"))
                                           }).ToList<FormulaRecord>();

            return formulas;
        }

        /// <summary>
        /// Adds a note for a customer as the signed-in user, with the company's IsMedspa flag as
        /// param4; the note is trimmed and passed through CleanString before UrlEncode.
        /// </summary>
        public static bool AddClientNote(out string outError, string customerId, string note)
        {
            outError = "";
            string paramText = "<command>addclientnote</command>" +
                                "<param1>" + Settings.UrlEncode(customerId) + "</param1>" +
                                "<param2>" + Settings.UrlEncode(Settings.CleanString(note.Trim())) + "</param2>" +
                                "<param3>" + Settings.UrlEncode(Settings.gCompanyRecord.EmployeeId) + "</param3>"+  //userId
                                "<param4>" + Settings.UrlEncode(Settings.gCompanyRecord.IsMedspa.ToString()) + "</param4>";

            string outResult = Settings.GetResponseData(paramText, true);

            // The reply is read here directly instead of through GetErrorFromPacket, and LoadXml
            // throws on malformed text, with nothing in this method catching it.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(outResult);

            if (doc != null)
            {
                // Children of the first node are scanned in order and the first success or error
                // element decides. If neither appears, as with a login-error packet, the method
                // returns false with outError still empty.
                foreach (XmlNode xn in doc.ChildNodes[0])
                {
                    if (xn.Name == "success")
                    {
                        return true;
                    }
                    else if(xn.Name == "error")
                    {
                        outError = xn.InnerText;
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same reply handling as AddClientNote; in this command description is param1 and
        /// customerId is param2.
        /// </summary>
        public static bool AddClientFormula(out string outError, string customerId, string description, string formula)
        {
            outError = "";
            string paramText = "<command>addformula</command>" +
                                "<param1>" + Settings.UrlEncode(description.Trim()) + "</param1>" +
                                "<param2>" + Settings.UrlEncode(customerId) + "</param2>" +
                                "<param3>" + Settings.UrlEncode(Settings.gCompanyRecord.EmployeeId) + "</param3>" +//userId
                                "<param4>" + Settings.UrlEncode(formula.Trim()) + "</param4>";

            string outResult = Settings.GetResponseData(paramText, true);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(outResult);

            if (doc != null)
            {
                foreach (XmlNode xn in doc.ChildNodes[0])
                {
                    if (xn.Name == "success")
                    {
                        return true;
                    }
                    else if (xn.Name == "error")
                    {
                        outError = xn.InnerText;
                        return false;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Saves a client: an empty CustomerId means add, anything else means update of that id. A
        /// null CustomerId throws at the check.
        /// </summary>
        public static bool AddEditClientInfo(out string outError, ClientRecord clientInfo)
        {
            outError = "";
            string paramText = "";

            // Whitespace-only ids count as empty too, so they also take the add path.
            if (clientInfo.CustomerId.Trim() == "") //if empty, is new client
            {
                // The add path trims every field, and all fields but FirstName also pass through
                // Settings.CleanString before UrlEncode.
                paramText = "<command>addclient</command>" +
                    "<param1>" + Settings.UrlEncode(Settings.gCompanyRecord.CompanyId) + "</param1>" +
                    "<param2>" + Settings.UrlEncode( clientInfo.FirstName.Trim()) + "</param2>" +
                    "<param3>" + Settings.UrlEncode(Settings.CleanString(clientInfo.LastName.Trim())) + "</param3>" +
                    "<param4>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Address1.Trim())) + "</param4>" +
                    "<param5>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Address2.Trim())) + "</param5>" +
                    "<param6>" + Settings.UrlEncode(Settings.CleanString(clientInfo.City.Trim())) + "</param6>" +
                    "<param7>" + Settings.UrlEncode(Settings.CleanString(clientInfo.State.Trim())) + "</param7>" +
                    "<param8>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Postal.Trim())) + "</param8>" +
                    "<param9>" + Settings.UrlEncode(Settings.CleanString(clientInfo.HomePhone.Trim())) + "</param9>" +
                    "<param10>" + Settings.UrlEncode(Settings.CleanString(clientInfo.CellPhone.Trim())) + "</param10>" +
                    "<param11>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Email.Trim())) + "</param11>";

                // This path has no try block, so an exception from the request or from LoadXml
                // reaches the caller.
                string outResult = Settings.GetResponseData(paramText, true);

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(outResult);
                
                if (doc != null)
                {
                    foreach (XmlNode xn in doc.ChildNodes[0])
                    {
                        if (xn.Name == "success")
                        {
                            // The success element's text is the new id and is written back into
                            // the passed clientInfo, so the caller's object afterwards carries the
                            // saved client's id.
                            clientInfo.CustomerId = xn.InnerText;
                            return true;
                        }
                        else if(xn.Name == "error")
                        {
                            outError = xn.InnerText;
                            return false;
                        }
                    }
                }

                // Neither element, such as a <loginerror>: the client was not added.
                outError = GetErrorFromPacket(outResult);
                return false;

            }
            else
            { 
                // Update path: fields are not trimmed, every field but CustomerId passes through
                // CleanString, and any exception inside the try becomes a false return with a
                // Could not save client message.
                try
                {
                    paramText = "<command>updateclient</command>" +
                        "<param1>" + Settings.UrlEncode(Settings.CleanString(clientInfo.FirstName)) + "</param1>" +
                        "<param2>" + Settings.UrlEncode(Settings.CleanString(clientInfo.LastName)) + "</param2>" +
                        "<param3>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Email)) + "</param3>" +
                        "<param4>" + Settings.UrlEncode(Settings.CleanString(clientInfo.HomePhone)) + "</param4>" +
                        "<param5>" + Settings.UrlEncode(Settings.CleanString(clientInfo.CellPhone)) + "</param5>" +
                        "<param6>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Address1)) + "</param6>" +
                        "<param7>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Address2)) + "</param7>" +
                        "<param8>" + Settings.UrlEncode(Settings.CleanString(clientInfo.City)) + "</param8>" +
                        "<param9>" + Settings.UrlEncode(Settings.CleanString(clientInfo.State)) + "</param9>" +
                        "<param10>" + Settings.UrlEncode(Settings.CleanString(clientInfo.Postal)) + "</param10>" +
                        "<param11>" + Settings.UrlEncode(clientInfo.CustomerId) + "</param11>";

                    string outResult = Settings.GetResponseData(paramText, true);

                    // Errors are read through Settings directly, so a login error comes back
                    // without the LOGIN: prefix that GetErrorFromPacket adds.
                    if (Settings.GetLoginError(outResult) != "")
                    {
                        outError = Settings.GetLoginError(outResult);
                        return false;
                    }
                    else if (Settings.GetError(outResult) != "")
                    {
                        outError = Settings.GetError(outResult);
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    outError = "Could not save client: " + ex.Message;
                    return false;
                }
            }

            // Reached only by a successful update; the add path always returns earlier.
            return true;
        }

        /// <summary>
        /// Result container for the two calendar requests: GetAppointmentOptions fills Employees
        /// and Locations, and GetAppointments fills Appointments, Times and EmployeeTimes.
        /// Properties not filled stay null, and an error returns a fresh instance whose lists are
        /// all null.
        /// </summary>
        public class AppointmentLists
        {
            public List<ApptRecord> Appointments { get; set; }
            public List<CalendarTime> Times { get; set; }
            public List<EmployeeTime> EmployeeTimes { get; set; }
            public List<SpinnerRecord> AdditionalApptTypes { get; set; }
            public List<SpinnerRecord> Employees { get; set; }
            public List<SpinnerRecord> Locations { get; set; }
        }

        /// <summary>
        /// Sends two commands in one request, caluserlist and callocations, with today's local date
        /// as both param3 and param4; the reply holds their results under values1 and values2.
        /// </summary>
        public static AppointmentLists GetAppointmentOptions(string companyId, string employeeId, out string outError)
        {
            outError = "";
            AppointmentLists options = new AppointmentLists();

            //get the list of employees and locations
            string paramText = "<command>caluserlist</command>" +
                                "<command2>callocations</command2>" +
                                "<param1>" + Settings.UrlEncode(companyId)+ "</param1>" +
                                "<param2>" + Settings.UrlEncode(employeeId) + "</param2>" +
                                "<param3>" + Settings.UrlEncode(DateTime.Now.ToString("yyyy-MM-dd")) + "</param3>" +
                                "<param4>" + Settings.UrlEncode(DateTime.Now.ToString("yyyy-MM-dd")) + "</param4>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
                return new AppointmentLists();

            XDocument xDoc = XDocument.Parse(outResult);
            List<SpinnerRecord> employees = (from XElement xml in 
                                             xDoc.Elements("root").Elements("values1").Elements("result").Elements("record").OrderBy(xml => "firstlast")
                                             select new SpinnerRecord()
                                             {
                                                 Gid = Settings.CheckNull(xml.Element("employeeid")),
                                                 Description = Settings.CheckNull(xml.Element("firstlast"))
                                             }).ToList<SpinnerRecord>();

            // This sort by Description orders the employees by display name, using the default
            // culture-aware string comparison.
            employees = employees.OrderBy(SpinnerRecord => SpinnerRecord.Description).ToList(); //just to error-proof

            // Locations come from values2 and map companyid and companyname, so each location is a
            // company entry.
            List<SpinnerRecord> locations = xDoc.Elements("root").Elements("values2").Elements("result").Elements("record").OrderBy(xml => "description")
                                            .Select(xml =>
                                             new SpinnerRecord()
                                             {
                                                 Gid = Settings.CheckNull(xml.Element("companyid")),
                                                 Description = Settings.CheckNull(xml.Element("companyname"))
                                             }).ToList<SpinnerRecord>();

            // Locations are likewise ordered by company name here.
            locations = locations.OrderBy(SpinnerRecord => SpinnerRecord.Description).ToList(); //just to error-proof

            options.Employees = employees;
            options.Locations = locations;
            //
            return options;
        }

        /// <summary>
        /// Sends three commands at once: appointments, the location's weekly hours and employee
        /// hours. They are read back from values1, values2 and values3 of the same reply.
        /// </summary>
        public static AppointmentLists GetAppointments(string companyId, string employeeId, string startDate, string endDate, bool IsFromSchedule, out string outError)
        {
            outError = "";
            AppointmentLists options = new AppointmentLists();

            //param1: companyId
            //param2: employeeId
            //param3: start date -> yyyy-MM-dd
            //param4: end date
            //param5: is from schedule?       //"false"
            string paramText = "<command>calappointments</command>" +
                                "<command2>callocationhoursbyweek</command2>" +
                                "<command3>calemployeehoursfull</command3>" +
                                "<param1>" + Settings.UrlEncode(companyId) + "</param1>" +
                                "<param2>" + Settings.UrlEncode(employeeId) + "</param2>" +
                                "<param3>" + Settings.UrlEncode(startDate) + "</param3>" +
                                "<param4>" + Settings.UrlEncode(endDate) + "</param4>" +
                                "<param5>" + IsFromSchedule.ToString().ToLower() + "</param5>";

            string outResult = Settings.GetResponseData(paramText, true);

            outError = GetErrorFromPacket(outResult);
            if (outError != "")
           	{
                return new AppointmentLists();
            }
            
            // The reply is parsed once and queried once per values section.
            XDocument xDoc = XDocument.Parse(outResult);
            // One ApptRecord per record in values1, with every field copied as text through
            // Settings.CheckNull.
            List<ApptRecord> appointments = (from XElement xml in
                                             xDoc.Elements("root").Elements("values1").Elements("result").Elements("record")
                                                select new ApptRecord()
                                                {
                                                    ApptStartTime = Settings.CheckNull(xml.Element("apptstarttime")),
                                                    ApptEndTime = Settings.CheckNull(xml.Element("apptendtime")),
                                                    Phase = Settings.CheckNull(xml.Element("phase")),
                                                    Block = Settings.CheckNull(xml.Element("aptblock")),
                                                    Caption = Settings.CheckNull(xml.Element("mycaption")),
                                                    Date = Settings.CheckNull(xml.Element("apptdate")),
                                                    ApptDetailId = Settings.CheckNull(xml.Element("apptdetailid")),
                                                    Init = Settings.CheckNull(xml.Element("inittime")),
                                                    Delay = Settings.CheckNull(xml.Element("delaytime")),
                                                    Comp = Settings.CheckNull(xml.Element("comptime")),
                                                    Memberid = Settings.CheckNull(xml.Element("memberid")),
                                                    EmpGid = Settings.CheckNull(xml.Element("employeeid")),
                                                    LocGid = Settings.CheckNull(xml.Element("companyid")),
                                                    MemberName = Settings.CheckNull(xml.Element("firstlast")),
                                                    MemberGid = Settings.CheckNull(xml.Element("customerid")),
                                                    ServiceGid = Settings.CheckNull(xml.Element("invmasterid")),
                                                    EmpName = Settings.CheckNull(xml.Element("empname")),
                                                    HomePhone = Settings.CheckNull(xml.Element("homephone")),
                                                    MobilePhone = Settings.CheckNull(xml.Element("mobilephone")),
                                                    Email = Settings.CheckNull(xml.Element("email")),
                                                    Notes = Settings.CheckNull(xml.Element("notes")),
                                                    ResourceCatId1 = Settings.CheckNull(xml.Element("apptresourcecatid1")),
                                                    ResourceCatName1 = Settings.CheckNull(xml.Element("apptresourcecat1name")),
                                                    ResourceCatId2 = Settings.CheckNull(xml.Element("apptresourcecatid2")),
                                                    ResourceCatName2 = Settings.CheckNull(xml.Element("apptresourcecat2name")),
                                                    ApptTypeId = Settings.CheckNull(xml.Element("appttypeid")),
                                                    ApptTypeName = Settings.CheckNull(xml.Element("appttypename")),
                                                    ApptType = Settings.CheckNull(xml.Element("appttype")),
                                                    OriginalId = Settings.CheckNull(xml.Element("originalid"))
                                                }).ToList<ApptRecord>();

            //weekly template of opening hours
            List<CalendarTime> times = (from XElement xml in
                                            xDoc.Elements("root").Elements("values2").Elements("result").Elements("record")
                                        select new CalendarTime()
                                        {
                                            // UseEmployeeSchedule is true when the lowercased text
                                            // contains true, so True and TRUE both count.
                                            // ApptTimeSlot goes through Convert.ToInt32, which
                                            // throws FormatException on non-numeric text, and that
                                            // exception is not caught here.
                                            UseEmployeeSchedule = Settings.CheckNull(xml.Element("showscheduledhours")).ToLower().Contains("true"),
                                            ApptTimeSlot = Convert.ToInt32(Settings.CheckNull(xml.Element("appttimeslot"))),
                                            SunStart = Settings.CheckNull(xml.Element("sunstart")),
                                            MonStart = Settings.CheckNull(xml.Element("monstart")),
                                            TueStart = Settings.CheckNull(xml.Element("tuestart")),
                                            WedStart = Settings.CheckNull(xml.Element("wedstart")),
                                            ThuStart = Settings.CheckNull(xml.Element("thustart")),
                                            FriStart = Settings.CheckNull(xml.Element("fristart")),
                                            SatStart = Settings.CheckNull(xml.Element("satstart")),
                                            SunClose = Settings.CheckNull(xml.Element("sunclose")),
                                            MonClose = Settings.CheckNull(xml.Element("monclose")),
                                            TueClose = Settings.CheckNull(xml.Element("tueclose")),
                                            WedClose = Settings.CheckNull(xml.Element("wedclose")),
                                            ThuClose = Settings.CheckNull(xml.Element("thuclose")),
                                            FriClose = Settings.CheckNull(xml.Element("friclose")),
                                            SatClose = Settings.CheckNull(xml.Element("satclose")),
                                        }).ToList<CalendarTime>();

            // Employee hours stay an empty list unless values3 has records.
            List<EmployeeTime> employeeTimes = new List<EmployeeTime>();
            if (times != null)
            {
                employeeTimes = (from XElement xml in
                                     xDoc.Elements("root").Elements("values3").Elements("result").Elements("record")
                                 select new EmployeeTime()
                                 {
                                     EmpOpenTime = Settings.CheckNull(xml.Element("workstarttime")),
                                     EmpCloseTime = Settings.CheckNull(xml.Element("workendtime"))
                                 }).ToList<EmployeeTime>();

                // Only the first CalendarTime gets the earliest employee start and the latest end.
                // With no values2 records, times[0] throws; that exception, like any from
                // EarliestOpen or LatestClose, is swallowed, so the method still returns its lists
                // without these two values.
                try
                {
                    times[0].EmpOpenTime = EmployeeTime.EarliestOpen(employeeTimes);
                    times[0].EmpCloseTime = EmployeeTime.LatestClose(employeeTimes);
                }
                catch
                { }
            }

            options.Appointments = appointments;
            options.Times = times;
            options.EmployeeTimes = employeeTimes;

            return options;
        }

        /// <summary>
        /// Login errors are checked first and returned as LOGIN: followed by their text, so
        /// login-error text X becomes LOGIN:X and callers can tell it from other errors. Otherwise
        /// the general error text is returned, or an empty string for a reply with neither.
        /// </summary>
        private static string GetErrorFromPacket(string packetText)
        {
            if (Settings.GetLoginError(packetText) != "")
            {
                return "LOGIN:" + Settings.GetLoginError(packetText);
            }
            else if (Settings.GetError(packetText) != "")
            {
                return Settings.GetError(packetText);
            }

            return "";
        }

        /// <summary>
        /// Returns the time in the current culture's short time pattern; for example, 19:30:00
        /// becomes 7:30 PM under en-US. A fixed date is prepended so the string parses as a full
        /// date and time, and unparsable text returns an empty string.
        /// </summary>
        public static string FormattedTime(string time)
        {
            DateTime _date;
            if (DateTime.TryParse("2000-01-01 " + time, out _date))
                return _date.ToString("t");
            return "";
        }


        /// <summary>
        /// Cuts text to at most maxLength characters: (abcdef, 3) gives abc, and shorter text is
        /// returned unchanged. Null text or a negative maxLength throws.
        /// </summary>
        private static string MaxString(string text, int maxLength)
        {
            if (text.Length > maxLength)
                return text.Substring(0, maxLength);
            return text;
        }
    
    }
}
