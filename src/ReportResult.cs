/*
 * One comparison row for a report: a current value, an older value and a change percentage, all as
 * strings. Two computed properties give display colors, one by the sign of the percentage and one
 * to mark the signed-in employee's row.
 */
using System;

namespace TelreTo
{
    public class ReportResult
    {
        public ReportResult()
        { 
        }
        public ReportResult(string id, string desc, string currentVal, string oldVal, string pctOfValue)
        {
            Id = id;
            Description = desc;
            CurrentValue = currentVal;
            OlderValue = oldVal;
            PctOfValue = pctOfValue;
        }
        public string Id { get; set; }
        public string Description { get; set; }

        public string CurrentValue { get; set; }
        public string OlderValue { get; set; }
        public string PctOfValue { get; set; }

        public string ItemColor
        {
            get
            {
                // Spaces and the percent sign are stripped before parsing, so "+ 2.5 %" parses as
                // 2.5. PctOfValue must be set first, because the parameterless constructor leaves
                // it null and Replace then throws.
                double pct = 0;
                double.TryParse(PctOfValue.Replace(" ", "").Replace("%", ""), out pct);

                // Values within ±0.01 count as no change. For example, "-0.005%" and unparseable
                // text, which yields 0, both get the third, neutral color.
                if (pct > 0.01)
                    return "#94c43a";
                else if (pct < -0.01)
                    return "#d04b68";
                else
                    return "#000000";
            }
        }
        public string EmpColor
        {
            get
            {
                // The row is marked when its Id equals the shared company record's EmployeeId by
                // exact string match.
                if (Settings.gCompanyRecord.EmployeeId == Id)
                    return "#ff8400";
                else
                    return "#000000";
            }
        }


    }
}
