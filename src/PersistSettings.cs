/*
 * SQLite row holding a calendar day count under primary key _id.
 */
using SQLite;

public class PersistSettings {
    [PrimaryKey, Column("_id")]
    public int Id { get; set; }
    public int CalendarDays { get; set; }

    public PersistSettings() {
        Id = 1;
        CalendarDays = 1;
    }

    /// <summary>
    /// Takes the day count as given; the key still defaults to 1.
    /// </summary>
    public PersistSettings(int days) {
        Id = 1;
        CalendarDays = days;
    }
}
