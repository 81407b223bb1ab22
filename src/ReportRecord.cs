/*
 * Pairs an integer Id with a description. The parameterless constructor gives 0 and an empty
 * string.
 */
namespace TelreTo
{
    class ReportRecord
    {
         public ReportRecord()
        {
            Id = 0;
            Description = "";
        }
         public ReportRecord(int id, string description)
        {
            Id = id;
            Description = description;
        }

        public int Id { get; set; }
        public string Description { get; set; }

    }
}
