namespace TelreTo
{
    /// <summary>
    /// One note on a client; both fields start empty.
    /// </summary>
    public class ClientNoteRecord
    {
        public ClientNoteRecord()
        {
            CreatedOn = "";
            Notes = "";
        }
        public string CreatedOn { get; set; }
        public string Notes { get; set; }
    }
}
