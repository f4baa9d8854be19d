/*
 * Criteria for listing quotes: document text, a state id, a validity flag and a date range.
 */
using System;

namespace CustomerPanel.Data.Model
{
    public class QuoteFilter
    {
        public string Document {get;set;}
        public int StateId {get;set;}
        public bool Valid {get;set;}
        public DateTime DateFrom {get;set;}
        public DateTime DateTo {get;set;}
    }
}
