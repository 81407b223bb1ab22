/*
 * Describes one product with an id, short name, description and price, all stored as strings that
 * start empty. Unlike ServiceRecord, Price is returned exactly as stored, with no currency
 * formatting.
 */
namespace TelreTo
{
    public class ProductRecord
    {
        public ProductRecord()
        {
            InventoryShort = "";

            InvMasterId = "";
            Description = "";
            Price = "";
        }

        private string _InvMasterId;
        private string _Description;
        private string _Price;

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
        public string Price
        {
            get { return _Price; }
            set { _Price = value; }
        }
    }
}
