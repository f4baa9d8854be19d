/*
 * Criteria for listing complaints: free search text, a status id and a date range.
 */
using System;

namespace CustomerPanel.Data.Model
{
    public class ComplaintFilter
    {
        public string SearchText { get;set; }
        public short StatusId { get;set; }
        public DateTime DateFrom { get;set; }
        public DateTime DateTo { get;set; }
    }
}
