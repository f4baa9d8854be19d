/*
 * Criteria for pending items: free search text and a date range.
 */
using System;

namespace CustomerPanel.Data.Model
{
    public class PendingFilter
    {
        public string SearchText { get;set; }
        public DateTime DateFrom { get;set; }
        public DateTime DateTo { get;set; }
    }
}
