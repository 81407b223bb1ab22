/*
 * Holds one appointment type record, keeping every field, even the flag and display order, as a
 * string.
 */
namespace TelreTo.Models
{
    public class ApptTypeRecord
    {
        public string  ApptTypeId { get; set; }
        public string Description { get; set; }
        public string IsGlobal { get; set; }
        public string DisplayOrder { get; set; }

        public ApptTypeRecord() { }
        /// <summary>
        /// Copies each argument to its matching property in the same order, with no parsing,
        /// trimming or validation.
        /// </summary>
        public ApptTypeRecord(string apptTypeId, string description, string isGlobal, string displayOrder)
        {
            this.ApptTypeId = apptTypeId;
            this.Description = description;
            this.IsGlobal = isGlobal;
            this.DisplayOrder = displayOrder;

        }

    }
}
