/*
 * Criteria for listing payments: document text, a currency, state and payment type ids, and a date
 * range.
 */
using System;

namespace CustomerPanel.Data.Model
{
    public class PaymentFilter
    {
        public string Document {get;set;}
        public IdText Currency { get;set; }
        public short StateId {get;set;}
        public short PaymentTypeId {get;set;}
        public DateTime DateFrom {get;set;}
        public DateTime DateTo {get;set;}
    }
}
