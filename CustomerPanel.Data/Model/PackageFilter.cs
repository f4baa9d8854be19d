/*
 * Criteria for listing packages: document text, a state id and a date range.
 */
using System;

namespace CustomerPanel.Data.Model
{
    public class PackageFilter
    {
        public string Document {get;set;}
        public int StateId {get;set;}
        public DateTime DateFrom {get;set;}
        public DateTime DateTo {get;set;}
    }
}
