/*
 * Holds one client's contact and address fields as plain strings, which the client pages read into
 * entries and fill back from them.
 */
namespace TelreTo
{
    /// <summary>
    /// Client contact details; every field starts as an empty string rather than null.
    /// </summary>
    public class ClientRecord
    {
        /// <summary>
        /// Every field starts as an empty string, so code such as ClientEditPage's
        /// CustomerId.Trim() needs no null check. An empty CustomerId is what ClientEditPage takes
        /// as a client not yet saved.
        /// </summary>
        public ClientRecord()
        {
            CustomerId = "";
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
        public string CustomerId { get; set; }
        public string FirstLast { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Postal { get; set; }
        public string HomePhone { get; set; }
        public string CellPhone { get; set; }
        public string Email { get; set; }
    }
}
