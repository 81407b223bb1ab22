/*
 * One display row of a goal report with preformatted text values. One constructor fills a full
 * data row, and another creates a labelled highlighted row.
 */
namespace TelreTo
{
    public class GoalReportRow
    {
        public GoalReportRow() { }
        public GoalReportRow(int id, string description, string category, string value, string goal, string pct)
        {
            Id = id;
            Description = description;
            Category = category;
            Value = value;
            Goal = goal;
            Pct = pct;
        }

        /// <summary>
        /// Highlighted is set to "highlighted" whatever the bool argument is. Category, Value, Goal
        /// and Pct stay null.
        /// </summary>
        public GoalReportRow(int id, string description, bool highlighted)
        {
            Id = id;
            Description = description;
            Highlighted = "highlighted";
        }

        public int Id { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Value { get; set; }
        public string Goal { get; set; }
        public string Pct { get; set; }
        public string Highlighted { get; set; }

    }
}
