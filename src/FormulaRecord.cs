/*
 * Holds a service date, description and formula specs as strings, all starting empty rather than
 * null.
 */
namespace TelreTo
{
    public class FormulaRecord
    {
        public FormulaRecord()
        {
            ServiceDate = "";
            Description = "";
            FormulaSpecs = "";
        }
        public string ServiceDate { get; set; }
        public string Description { get; set; }
        public string FormulaSpecs { get; set; }
    }
}
