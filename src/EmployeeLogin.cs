/*
 * SQLite row holding an employee's site, username and password under primary key _id.
 */
using SQLite;

public class EmployeeLogin {
    [PrimaryKey, Column("_id")]
    public int Id { get; set; }
    public string SiteId { get; set; }
    public string Username { get; set; }
    public string Password { get; set; }

    public EmployeeLogin() {
        // Fresh instances default the key to 1 and text fields to empty strings.
        Id = 1;
        SiteId = "";
        Username = "";
        Password = "";
    }
}
