/*
 * A plain record with a string id, short text and a longer description.
 */
namespace TelreTo.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
