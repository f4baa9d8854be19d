/*
 * Inquiry request data: the customer's own number, a description and the list of InquiryItem
 * lines.
 */
using CustomerPanel.Data.Model;
using System.Collections.Generic;

namespace CustomerPanel.Models
{
    public class InquiryData
    {
        public string MyNumber { get; set; }

        public string Description { get; set; }

        public List<InquiryItem> Items { get; set; }
    }
}
