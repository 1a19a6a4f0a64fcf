/*
 * Plain data holder with three string properties: Id, Text, Description.
 */
namespace CreditCardReader2.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
