/*
 * Describes one service with its id, short name, description, ten price tiers, three timing
 * strings and two resource categories. Every value is stored as raw setter text and starts empty.
 * Each price getter parses its raw text as a double in the current culture and returns it
 * formatted as currency. Empty or non-numeric text therefore shows as zero, and the timing fields
 * are returned as stored.
 */
namespace TelreTo
{
    public class ServiceRecord
    {
        public ServiceRecord()
        {
            InvMasterId = "";
            InventoryShort = "";
            Description = "";
            Price = "";
            Price2 = "";
            Price3 = "";
            Price4 = "";
            Price5 = "";
            Price6 = "";
            Price7 = "";
            Price8 = "";
            Price9 = "";
            Price10 = "";
            Init = "";
            Delay = "";
            Complete = "";

            // The resource category id and name pairs are plain auto-properties with no
            // formatting.
            ResourceCat1Id = "";
            ResourceCat2Id = "";
            ResourceCat1Name = "";
            ResourceCat2Name = "";
        }

        /// <summary>
        /// These fields keep the exact text passed to each setter. The formatting happens only when
        /// a price is read.
        /// </summary>
        private string _InvMasterId;
        private string _Description;
        private string _Price;
        private string _Price2;
        private string _Price3;
        private string _Price4;
        private string _Price5;
        private string _Price6;
        private string _Price7;
        private string _Price8;
        private string _Price9;
        private string _Price10;
        private string _Init;
        private string _Delay;
        private string _Complete;

        public string ResourceCat1Id { get; set; }
        public string ResourceCat2Id { get; set; }
        public string ResourceCat1Name { get; set; }
        public string ResourceCat2Name { get; set; }

        public string InventoryShort { get; set; }

        public string InvMasterId
        {
            get { return _InvMasterId; }
            set { _InvMasterId = value; }
        }
        public string Description
        {
            get { return _Description; }
            set { _Description = value; }
        }
        /// <summary>
        /// Example: setting "25" reads back as "$25.00" in an en-US culture, and setting "" reads
        /// back as "$0.00".
        /// </summary>
        public string Price
        {
            get 
            {
                double dVal = 0;
                // TryParse sets dVal to 0 when parsing fails, so the formatted result is never
                // empty.
                double.TryParse(_Price, out dVal);

                // The "C" format takes its currency symbol, separators and decimal places from the
                // current culture.
                return dVal.ToString("C");
            }
            // The setter expects plain numeric text. Writing back a getter result such as "$25.00"
            // fails the default parse, and the price then reads as zero.
            set { _Price = value; }
        }
        /// <summary>
        /// Price2 through Price10 repeat Price's parse-then-format pattern, each over its own
        /// backing field.
        /// </summary>
        public string Price2
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price2, out dVal);

                return dVal.ToString("C");
            }
            set { _Price2 = value; }
        }
        public string Price3
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price3, out dVal);

                return dVal.ToString("C");
            }
            set { _Price3 = value; }
        }
        public string Price4
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price4, out dVal);

                return dVal.ToString("C");
            }
            set { _Price4 = value; }
        }
        public string Price5
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price5, out dVal);

                return dVal.ToString("C");
            }
            set { _Price5 = value; }
        }
        public string Price6
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price6, out dVal);

                return dVal.ToString("C");
            }
            set { _Price6 = value; }
        }
        public string Price7
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price7, out dVal);

                return dVal.ToString("C");
            }
            set { _Price7 = value; }
        }
        public string Price8
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price8, out dVal);

                return dVal.ToString("C");
            }
            set { _Price8 = value; }
        }
        public string Price9
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price9, out dVal);

                return dVal.ToString("C");
            }
            set { _Price9 = value; }
        }
        public string Price10
        {
            get 
            {
                double dVal = 0;
                double.TryParse(_Price10, out dVal);

                return dVal.ToString("C");
            }
            set { _Price10 = value; }
        }
        /// <summary>
        /// Init, Delay and Complete are returned unchanged, with no parsing or formatting.
        /// </summary>
        public string Init
        {
            get { return _Init; }
            set { _Init = value; }
        }
        public string Delay
        {
            get { return _Delay; }
            set { _Delay = value; }
        }
        public string Complete
        {
            get { return _Complete; }
            set { _Complete = value; }
        }
    }
}
