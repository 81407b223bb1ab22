/*
 * Checks that a validation reply parses into company records and that storing it refuses a login
 * for each permission that is switched off. The tests build one base reply and change one setting
 * at a time, so each refusal can be tied to a single rule.
 */
using System.Collections.Generic;
using Xunit;

namespace TelreTo.Tests
{
    public class ValidationTests
    {
        /// <summary>
        /// Builds a one-record reply in which every login permission is granted. The extra markup
        /// goes inside the record, and tests use Replace on the returned text to turn off one flag.
        /// </summary>
        static string Reply(string tenantId, string extra) =>
            "<root><record><tenantid>" + tenantId + "</tenantid><companyid>1</companyid><companyname>North</companyname>" +
            "<employeeid>7</employeeid><empname>Ann Lee</empname><ipfound>0</ipfound><securityprofileid>3</securityprofileid>" +
            "<billinghold>false</billinghold><usequalifiedoncalendar>false</usequalifiedoncalendar><hidedefaultappointmenttypes>false</hidedefaultappointmenttypes>" +
            "<allowbookclosedtimes>true</allowbookclosedtimes><showscheduledhours>false</showscheduledhours><allowdoublebooking>false</allowdoublebooking>" +
            "<allowenhancedreporting>true</allowenhancedreporting><isultimate>true</isultimate><isultimateplus>true</isultimateplus><usertype>1</usertype>" +
            "<mobileappallowlogin>true</mobileappallowlogin><mobileappdisregardip>true</mobileappdisregardip>" + extra + "</record></root>";

        /// <summary>
        /// Asserts that the reply parses to exactly one company and that storing it fails. Returns
        /// the error text so each caller can check the message.
        /// </summary>
        static string Refusal(string reply)
        {
            List<CompanyRecord> companies = Settings.StoreValidationCompanies(reply);
            Assert.Single(companies);
            Assert.False(Settings.StoreValidationData(companies[0], "ann@north.example", "pw", out string error));
            return error;
        }

        [Fact]
        public void StoreValidationDataRefusesEachRuleInTurn()
        {
            List<CompanyRecord> companies = Settings.StoreValidationCompanies(Reply("5", "<clientaddress>false</clientaddress>"));
            Assert.Equal("5", companies[0].TenantId);
            Assert.Equal("Ann Lee", companies[0].EmployeeName);
            Assert.False(companies[0].SecClientAddress);
            // The reply has no element for client list access, yet the record reports it as
            // granted.
            Assert.True(companies[0].SecClientListAccess);

            string noMobile = Reply("5", "").Replace("<mobileappallowlogin>true", "<mobileappallowlogin>false");
            Assert.StartsWith("Your security settings do not allow you to login via the mobile app.", Refusal(noMobile));

            // The reply sets both mobileappdisregardip and loginanyipaddress to false, with
            // ipfound at 0.
            string ipNotApproved = Reply("5", "<loginanyipaddress>false</loginanyipaddress>").Replace("<mobileappdisregardip>true", "<mobileappdisregardip>false");
            Assert.Equal("You can only login from approved IP addresses.", Refusal(ipNotApproved));

            string billing = Reply("5", "<billingholddate>2001-01-01</billingholddate>").Replace("<billinghold>false", "<billinghold>true");
            Assert.StartsWith("Your billing has failed for over a week.", Refusal(billing));

            // An empty tenant id is refused with an empty error message.
            Assert.Equal("", Refusal(Reply("", "")));
        }
    }
}
