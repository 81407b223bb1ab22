/*
 * Keeps one signed-in session in static fields and exchanges XML packets with a remote mobile data
 * service over HTTP POST. At login, GetProperAPIUrl asks the directory which tenant server to use,
 * a validate reply is turned into CompanyRecord objects by StoreValidationCompanies, and
 * StoreValidationData checks permissions and billing before it caches the credentials and saves
 * them through Database. Later requests go through GetResponseData with wrapping on. WrapXml then
 * adds tenant and credentials, and calls ReprocessLogin first when the cached session is missing
 * or more than two hours old. Failures come back as <root><error> or <root><loginerror> XML, which
 * GetError and GetLoginError pull out.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Linq;
using System.IO;
using System.Xml;
using System.Web;
using System.Xml.Linq;

namespace TelreTo
{
    public static class Settings
    {
        /// <summary>
        /// Stored lowercased and trimmed by StoreValidationData; together with gPassword it is put
        /// into every wrapped packet.
        /// </summary>
        public static string gUsername = "";
        public static string gPassword = "";
        /// <summary>
        /// Holds only the host part: GetResponseData adds the directory's scheme in front and the
        /// service path after it. When empty, ReprocessLogin looks it up again.
        /// </summary>
        public static string gServerUrl = "";
        public static string NavigationPageUri = "";
        // Where getproperserver is asked; the tenant server found there is reached with the same
        // scheme.
        public static string gDirectoryUrl = "https://www.server-directory.example/Services/MobileData.aspx";

        /// <summary>
        /// Set only after StoreValidationData's checks pass; WrapXml counts a null record or an
        /// empty TenantId as not logged in.
        /// </summary>
        public static CompanyRecord gCompanyRecord;
        /// <summary>
        /// Starts at DateTime.MinValue, so the first WrapXml call always finds it older than two
        /// hours and logs in again.
        /// </summary>
        public static DateTime gLastSecurityRefresh;
        

        /// <summary>
        /// Returns 0 for null or unparsable text, because TryParse writes 0 when it fails; e.g.
        /// "abc" gives 0, "3.5" gives 3.5 under a culture that uses a dot.
        /// </summary>
        public static double ConvertToDoubleSafe(string val)
        {
            double value = 0;

            Double.TryParse(val, out value);

            return value;
        }

        /// <summary>
        /// Converts through ToString, so an int 5 or the string "5" both give 5, while "4.0" or
        /// null give 0.
        /// </summary>
        public static int ConvertToIntSafe(object val)
        {
            int value = 0;

            if (val != null)
            {
                try
                {
                    Int32.TryParse(val.ToString(), out value);
                }
                catch (Exception)
                {
                }
            }

            return value;
        }

        /// <summary>
        /// Gives "" for a missing element so callers can compare text without checking for null.
        /// </summary>
        public static string CheckNull(XElement val)
        {
            if (val == null)
            {
                return "";
            }
            else
            {
                return val.Value.ToString();
            }
        }

        /// <summary>
        /// Returns false with an empty sError when TenantId is not a positive integer; the checks
        /// that follow set a message and stop at the first failure, so the session is cached only
        /// when every check passes.
        /// </summary>
        public static bool StoreValidationData(CompanyRecord companyInfo, string username, string password, out string sError)
        {
            sError = "";

            int iValue = 0;

            Int32.TryParse(companyInfo.TenantId, out iValue);

            if (iValue > 0)
            {
                if (!companyInfo.SecMobileAppAllowLogin)
                {
                    sError = "Your security settings do not allow you to login via the mobile app. Please contact your manager for access.";

                    return false;
                }

                // Passes when the profile ignores IP for the mobile app, allows any IP, or the
                // server found the caller's IP in the approved list (nonzero count).
                if (!companyInfo.SecMobileAppDisregardIP && !companyInfo.SecLoginAnyIPAddress && companyInfo.MatchingIPAddressesInList == 0)
                {
                    sError = "You can only login from approved IP addresses.";

                    return false;
                }

                if (companyInfo.BillingHold)
                {
                    DateTime d;

                    // An unparsable date leaves d at DateTime.MinValue, so the age is huge and the
                    // login is refused.
                    DateTime.TryParse(companyInfo.BillingHoldDate, out d);

                    // Days truncates: a hold 7 days 23 hours old gives 7 and is still allowed,
                    // while 8 full days gives 8 and is refused.
                    if ((DateTime.Now - d).Days > 7)
                    {
                        sError = "Your billing has failed for over a week. Please update your payment method and make a payment to continue.";

                        return false;
                    }
                }

                gUsername = username.ToLower().Trim();
                gPassword = password.Trim();

                gCompanyRecord = companyInfo;
                // Starts a new two-hour window for WrapXml's refresh check.
                gLastSecurityRefresh = DateTime.Now;

                // Saves the credentials so ReprocessLogin can read them back through
                // GetLoginDetails later.
                Settings.StoreLoginDetails(companyInfo.TenantId, username.ToLower().Trim(), password.Trim());

                return true;
            }

            return false;
        }

        public static string CleanStringRemovingBlanks(string sText)
        {
            // Spaces are removed entirely before cleaning, e.g. " a b " becomes "ab".
            return CleanString(sText.Trim().Replace(" ", ""));
        }
        /// <summary>
        /// Replaces angle brackets, double quotes, slashes and semicolons with spaces and doubles
        /// single quotes: "O'Neil" becomes "O''Neil", "a/b;c" becomes "a b c".
        /// </summary>
        public static string CleanString(string sText)
        {
            sText = sText.Replace("<", " ");
            sText = sText.Replace(">", " ");
            sText = sText.Replace("'", "''");
            sText = sText.Replace("\"", " ");
            sText = sText.Replace("/", " ");
            sText = sText.Replace(";", " ");

            return sText;
        }

        public static string UrlEncode(string sValue)
        {
            return HttpUtility.UrlEncode(sValue);
        }

        public static string UrlDecode(string sValue)
        {
            return HttpUtility.UrlDecode(sValue);
        }

        public static string CleanPhoneNumbers(string sPhone)
        {
            // Only dashes, dots and spaces are removed: "555-123.4567" becomes "5551234567", while
            // parentheses and plus signs stay.
            sPhone = sPhone.Replace("-", "");
            sPhone = sPhone.Replace(".", "");
            sPhone = sPhone.Replace(" ", "");

            return sPhone;
        }

        public static string WrapXml(string sIncludeXml)
        {
            string sError = "";

            // Logs in again when the session is more than two hours old, or when the company
            // record, tenant id, username or password is missing.
            if (gLastSecurityRefresh < DateTime.Now.AddHours(-2) || gCompanyRecord == null || gCompanyRecord.TenantId == null || gCompanyRecord.TenantId == "" || String.IsNullOrEmpty(Settings.gUsername) || String.IsNullOrEmpty(Settings.gPassword))
            {
                ReprocessLogin(out sError);
            }

            string sReturn = "";

            // A failed re-login is thrown here; GetResponseData catches it and returns the message
            // inside <loginerror>.
            if(sError.Trim() != "")
            {
                throw new Exception(sError);
            }

            // Username and password are URL-encoded, the tenant id is inserted as is, and the
            // caller's XML follows the password inside the same root.
            sReturn = "<root><tenantid>" + gCompanyRecord.TenantId + "</tenantid><username>" + HttpUtility.UrlEncode(Settings.gUsername) + "</username><password>" + HttpUtility.UrlEncode(Settings.gPassword) + "</password>" + sIncludeXml + "</root>";

            return sReturn;
        }

        public static bool GetProperAPIUrl(string email, string password)
        {
            // Sent unwrapped; the "getproperserver" text in it makes GetResponseData post to
            // gDirectoryUrl rather than a tenant server.
            string url = "<root><command>getproperserver</command><username>" + UrlEncode(email.ToLower().Trim()) + "</username><password>" + UrlEncode(password) + "</password></root>";

            try
            {
                // GetResponseData returns error XML instead of throwing for network failures; that
                // XML has no <server>, so it reaches the branch that clears gServerUrl.
                string val = GetResponseData(url, false);

                if (val.Contains("<server>"))
                {
                    val = val.Replace("\r", "").Replace("\n", "");
                    // Trace for "<root><server>host.example</server></root>": cutting from
                    // "<server>" leaves "<server>host.example</server></root>", cutting before
                    // "</server>" leaves "<server>host.example", and removing the tag leaves
                    // "host.example".
                    val = val.Substring(val.IndexOf("<server>"));
                    val = val.Substring(0, val.IndexOf("</server>"));
                    val = val.Replace("<server>", "");
                    if (val != "")
                    {
                        gServerUrl = val;

                        return true;
                    }
                    else
                    {
                        // An empty <server> element leaves the previous gServerUrl in place.
                        return false;
                    }
                }
                else
                {
                    // A reply with no server clears the cached host, so ReprocessLogin asks again
                    // next time.
                    gServerUrl = "";
                    return false;
                }

            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetError(string sResponse)
        {
            // The substring test skips XML parsing for most replies; LoadXml runs only when an
            // <error> tag appears, and it throws if that text is not well-formed XML.
            if (sResponse.IndexOf("<error>") < 0)
            {
                return "";
            }

            XmlDocument doc = new XmlDocument();

            doc.LoadXml(sResponse);

            /*/root/error*/
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Only direct children of the root are searched, names compared without case; the
                // first match wins.
                if (node.Name.ToLower() == "error")
                {
                    return node.InnerText;
                }
            }

            return "";
        }

        public static string GetLoginError(string sResponse)
        {
            // Same scheme as GetError, for the <loginerror> element that GetResponseData produces
            // when a login or write fails.
            if (sResponse.IndexOf("<loginerror>") < 0)
            {
                return "";
            }

            XmlDocument doc = new XmlDocument();

            doc.LoadXml(sResponse);

            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                if (node.Name.ToLower() == "loginerror")
                {
                    return node.InnerText;
                }
            }

            return "";
        }

        /// <summary>
        /// Returns the server's reply text or a synthesized &lt;root&gt;&lt;error&gt; or
        /// &lt;root&gt;&lt;loginerror&gt; document, so callers test the result with GetError and
        /// GetLoginError rather than catching exceptions.
        /// </summary>
        public static string GetResponseData(string sXml, bool bWrap)
        {
            string sReturn = "";
            StreamReader reader = null;

            try
            {
                string url = "";
                string sPacket = sXml;

                // A wrapped packet is built first: when no server is cached, the re-login in
                // WrapXml looks it up, and the address below is made from it. An exception thrown
                // by WrapXml is reported as <loginerror>.
                try
                {
                    if (bWrap)
                    {
                        sPacket = WrapXml(sXml);
                    }
                }
                catch(Exception ex)
                {
                    return "<root><loginerror>" + ex.Message + "</loginerror></root>";
                }

                // Routing is decided by a substring of the unwrapped XML: any packet containing
                // "getproperserver" goes to the directory.
                if(sXml.Contains("getproperserver"))
                {
                    url = gDirectoryUrl;
                }
                else
                {
                    url = new Uri(gDirectoryUrl).Scheme + "://" + gServerUrl + "/Services/MobileData.aspx";
                }

                HttpWebRequest objRequest = (HttpWebRequest)WebRequest.Create(url);

                objRequest.Method = "POST";
                objRequest.ContentType = "text/xml";
                // 15000 milliseconds, i.e. 15 seconds, for the request.
                objRequest.Timeout = 15000;

                StreamWriter requestWriter = new StreamWriter(objRequest.GetRequestStream());

                try
                {
                    requestWriter.WriteLine(sPacket);
                }
                catch(Exception ex)
                {
                    // A failure while writing is reported as <loginerror>. The non-empty sReturn
                    // then skips the response read below.
                    sReturn = "<root><loginerror>" + ex.Message + "</loginerror></root>";
                }
                finally
                {
                    // Closing the writer finishes the request body before GetResponse is called
                    // below.
                    requestWriter.Close();
                }

                if (sReturn == "")
                {

                    try
                    {
                        reader = new StreamReader(objRequest.GetResponse().GetResponseStream());

                        sReturn = reader.ReadToEnd();

                        // An HTML page in place of XML is reported as a load error rather than
                        // returned to the caller.
                        if (sReturn.Contains("DOCTYPE html"))
                        {
                            sReturn = "<root><error>There was a problem loading the data.</error></root>";
                        }
                    }
                    catch
                    {
                        // Any failure while getting or reading the response is reported as a
                        // connection timeout, whatever the real cause.
                        sReturn = "<root><error>Your internet connection may have timed out while retrieving the information.</error></root>";
                    }
                    finally
                    {
                        reader.Close();
                    }

                }
            }
            catch(Exception)
            {
                sReturn = "<root><error>Your internet connection may have timed out while retrieving the information.</error></root>";
            }

            return sReturn;
        }

        public static string CleanSqlParamStr(string sText)
        {
            // Strips quotes, backslashes, slashes and semicolons, then wraps the rest in single
            // quotes padded with spaces: "O'Neil" becomes " 'ONeil' ".
            string sClean = sText.Replace("'", "");

            sClean = sClean.Replace("\"", "");
            sClean = sClean.Replace("\\", "");
            sClean = sClean.Replace("/", "");
            sClean = sClean.Replace(";", "");

            sClean = " '" + sClean + "' ";

            return sClean;
        }

        public static string[] GetLoginDetails()
        {
            // Order is fixed: index 0 site id, 1 username, 2 password; ReprocessLogin reads the
            // values by these positions.
            string[] arry = {"","",""};

            EmployeeLogin loginInfo = new Database().GetLoginInfo();

            arry[0]= loginInfo.SiteId;
            arry[1]= loginInfo.Username;
            arry[2]= loginInfo.Password;

            return arry;
        }

        public static void StoreLoginDetails(string sSiteId, string sUsername, string sPassword)
        {
            // The record returned by GetLoginInfo is changed and passed back to UpdateLoginInfo;
            // username and password are normalised the same way as in StoreValidationData.
            EmployeeLogin loginInfo = new Database().GetLoginInfo();

            loginInfo.SiteId = sSiteId;
            loginInfo.Username = sUsername.Trim().ToLower();
            loginInfo.Password = sPassword.Trim();

            new Database().UpdateLoginInfo(loginInfo);
        }

        public static void ClearLoginDetails()
        {
            new Database().ClearLoginDetails();
        }

        /// <summary>
        /// Rebuilds the session from stored credentials: finds the tenant server if none is cached,
        /// sends validate unwrapped so WrapXml is not entered again, and then applies
        /// StoreValidationData to the reply.
        /// </summary>
        static bool ReprocessLogin(out string outError)
        {
            outError = "";

            string sResponse = "";

            string[] login = GetLoginDetails();

            if (login.Length == 3)
            {
                if (gServerUrl == null || gServerUrl == "")
                { 
                    if(!GetProperAPIUrl(login[1].ToLower().Trim(), login[2].Trim()))
                    {
                        outError = "Could not retrieve account details. Either your internet connection was interrupted, your login details changed, or you have IP restrictions in place.";

                        return false;
                    }
                }

                sResponse = GetResponseData("<root><command>validate</command><tenantid>" + HttpUtility.UrlEncode(login[0]) + "</tenantid><username>" + HttpUtility.UrlEncode(login[1]) + "</username><password>" + HttpUtility.UrlEncode(login[2]) + "</password></root>", false);

                // On a server error the whole response XML, not only the message, becomes
                // outError, and WrapXml throws with that text.
                if (Settings.GetError(sResponse) != "")
                {
                    outError = sResponse;

                    return false;
                }

                List<CompanyRecord> companies = StoreValidationCompanies(sResponse);

                string sError = "";

                // Succeeds only when the reply holds exactly one company record; zero or several
                // records count as failure.
                if (companies != null && companies.Count == 1 && StoreValidationData(companies[0], login[1], login[2], out sError))
                {
                    gLastSecurityRefresh = DateTime.Now;

                    return true;
                }

                outError = "Could not retrieve account details. Either your internet connection was interrupted, your login details changed, or you have IP restrictions in place.";
            }
            else
            {
                outError = "Could not retrieve account details. Either your internet connection was interrupted, your login details changed, or you have IP restrictions in place.";
            }

            return false;
        }

        public static List<CompanyRecord> StoreValidationCompanies(string sXml)
        {
            
            // Each <record> child of the root becomes one CompanyRecord. Elements read with .Value
            // must exist or a NullReferenceException is thrown, and ipfound must be an integer for
            // Convert.ToInt32; elements read through GetStringSafe or GetSecurityValue may be
            // absent. Flags are true only for "true" in any case, and IsMedspa only when usertype
            // is "2".
            return XDocument.Parse(sXml).Root.Elements("record")
                          .Select(xml => new CompanyRecord()
                          {
                              TenantId = xml.Element("tenantid").Value,
                              CompanyId = xml.Element("companyid").Value,
                              CompanyName = xml.Element("companyname").Value,
                              EmployeeId = xml.Element("employeeid").Value,
                              EmployeeName = xml.Element("empname").Value,
                              TenantGuid = Settings.GetStringSafe(xml.Element("mastertenantguid")),
                              CompanyGuid = Settings.GetStringSafe(xml.Element("companyguid")),
                              EmployeeGuid = Settings.GetStringSafe(xml.Element("employeeloginguid")),
                              MatchingIPAddressesInList = Convert.ToInt32(xml.Element("ipfound").Value),
                              SecAllowAllSchedulesWhenOffSite = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("allowallscheduleswhenoffsite")),
                              SecAppointments = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("appointments")),
                              SecClientAddress = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("clientaddress")),
                              SecClientListAccess = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("clientlistaccess")),
                              SecClientPhoneNumbers = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("clientphonenumbers")),
                              SecEmployeeListAccess = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("employeelistaccess")),
                              SecLoginAnyIPAddress = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("loginanyipaddress")),
                              SecRetailListAccess = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("retaillistaccess")),
                              SecScheduleFullFunctionality = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("schedulefullfunctionality")),
                              SecScheduleCreateBlocks = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("schedulecreateblocks")),
                              SecScheduleEditDeleteBlocks = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("scheduleeditdeleteblocks"), true),
                              SecScheduleCreateAppointments = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("schedulecreateappointments"), true),
                              SecScheduleEditDeleteAppointments = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("scheduleeditdeleteappointments"), true),
                              SecScheduleSingleEmployee = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("schedulesingleemployee"), false),
                              SecServiceListAccess = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("servicelistaccess")),
                              SecEmployeeSalesSheet = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("reportsemployeesalessheet")),
                              SecViewAllEmployeesOnReports = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("viewallemployeesonreports")),
                              BillingHold = (xml.Element("billinghold").Value.ToString().ToLower() == "true"),
                              BillingHoldDate = GetStringSafe(xml.Element("billingholddate")),
                              ErrorMessage = GetStringSafe(xml.Element("errormessage")),
                              UseQualifiedServices = (xml.Element("usequalifiedoncalendar").Value.ToString().ToLower() == "true"),
                              HideDefaultAppointmentTypes = (xml.Element("hidedefaultappointmenttypes").Value.ToString().ToLower() == "true"),
                              AllowBookingOutsideHours = (xml.Element("allowbookclosedtimes").Value.ToString().ToLower() == "true"),
                              UseWorkScheduleHours = (xml.Element("showscheduledhours").Value.ToString().ToLower() == "true"),
                              AllowDoubleBooking = (xml.Element("allowdoublebooking").Value.ToString().ToLower() == "true"),
                              AllowEnhancedReporting = (xml.Element("allowenhancedreporting").Value.ToString().ToLower() == "true"),
                              IsPreferred = (xml.Element("isultimate").Value.ToString().ToLower() == "true"),
                              IsUltimate = (xml.Element("isultimateplus").Value.ToString().ToLower() == "true"),
                              IsMedspa = (xml.Element("usertype").Value.ToString().ToLower() == "2"),
                              SecTaskListAccess = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("tasklistaccess")),
                              SecClientNotesAccess = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("clientnoteaccess")),
                              SecFormulaListAccess = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("formulalistaccess")),
                              SecEmployeeGoalReport = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("reportsempgoalssummary")),
                              SecMobileAppAllowLogin = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("mobileappallowlogin"), true),
                              SecMobileAppDisregardIP = Settings.GetSecurityValue(xml.Element("securityprofileid"), xml.Element("mobileappdisregardip"), false)
                          }).ToList();
        }

        /// <summary>
        /// Casts from object, so callers must pass an XElement or null; a missing element gives "".
        /// </summary>
        private static string GetStringSafe(object option)
        {
            XElement x = (XElement)option;

            if (x != null)
            { 
                return x.Value;
            }

            return "";
        }

        /// <summary>
        /// The two-argument form defaults a missing permission to allowed (true).
        /// </summary>
        private static bool GetSecurityValue(object secProfileId, object secOption)
        {
            return GetSecurityValue(secProfileId, secOption, true);
        }

        private static bool GetSecurityValue(object secProfileId, object secOption, bool defaultValIfNull)
        {
            XElement spId = (XElement)secProfileId;

            XElement sVal = (XElement)secOption;

            // Without a securityprofileid element every permission takes its default, which is
            // true except for the flags called with false, such as SecScheduleSingleEmployee and
            // SecMobileAppDisregardIP.
            if (spId == null || sVal == null)
            {
                return defaultValIfNull;
            }

            bool bVal = false;

            if (sVal != null)
            {
                // Boolean.TryParse ignores case, so "True" gives true, while text such as "1" or
                // "yes" gives false.
                Boolean.TryParse(sVal.Value.ToString(), out bVal);
            }
            else
            {
                bVal = defaultValIfNull;
            }

            return bVal;
        }
    }
}
