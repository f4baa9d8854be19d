/*
 * Generic pair of an id and its display text, used here for warehouses and currencies.
 */
namespace CustomerPanel.Data.Model
{
    public class IdText
    {
        public int Id { get;set; }
        public string Text { get;set; }
    }
}
