/*
 * Order request data: language, customer, group, contact and cart ids, with the item rows held as
 * an Insight.Database four-set Results and an untyped result.
 */
using Insight.Database;

namespace CustomerPanel.Data.Model
{
    public class AddOrderRequest
    {
        public byte LanguageId           { get;set; }
        public int CustomerId            { get;set; }
        public int CustomerGroupId       { get;set; }
        public int ContactId             { get;set; }
        public byte CartId               { get;set; }
        public Results<object, object, object, object> Items { get; set; }
        public object Result { get; set; }
    }
}
