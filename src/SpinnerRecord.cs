/*
 * A pair of an id string and a description string backed by fields that start empty. The
 * parameterless constructor therefore yields empty strings, while the two-argument constructor
 * stores the values as given, including null.
 */
namespace TelreTo
{
    public class SpinnerRecord
    {
        public SpinnerRecord()
        { }
        public SpinnerRecord(string Gid, string Description)
        {
            sGid = Gid;
            sDescription = Description;
        }

        private string sGid = "";
        private string sDescription = "";

        public string Gid
        {
            get { return sGid; }
            set { sGid = value; }
        }
        public string Description
        {
            get { return sDescription; }
            set { sDescription = value; }
        }
    }
}
