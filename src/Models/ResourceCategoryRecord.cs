/*
 * Stores a resource category id and description, each backed by a private field.
 */
namespace TelreTo.Models
{
    public class ResourceCategoryRecord
    {
        private string _ApptResourceCatId;
        private string _Description;

        /// <summary>
        /// Starts both properties as empty strings, so a reader gets an empty string rather than
        /// null until a value is set.
        /// </summary>
        public ResourceCategoryRecord()
        {
            ApptResourceCatId = "";
            Description = "";
        }

        /// <summary>
        /// The getter and setter pass straight through to the field, so a null assigned later is
        /// stored as given.
        /// </summary>
        public string ApptResourceCatId
        {
            get
            {
                return _ApptResourceCatId;
            }
            set
            {
                _ApptResourceCatId = value;
            }
        }

        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
            }
        }
    }
}
