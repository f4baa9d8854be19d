/*
 * One inquiry line: id, position, article code and name, a decimal quantity and a unit id.
 */
namespace CustomerPanel.Data.Model
{
    public class InquiryItem
    {
        public int Id { get;set; }
        public int Position { get;set; }
        public string Code { get;set; }
        public string Name { get;set; }
        public decimal Quantity { get;set; }
        public int UnitId { get;set; }
    }
}
