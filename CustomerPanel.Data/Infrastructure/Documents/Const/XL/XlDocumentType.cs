/*
 * Holds document type codes for all six common types; Payment shares the value 737 with
 * AltumDocumentType.
 */
namespace CustomerPanel.Data.Infrastructure.Documents.Const.XL
{
    public enum XlDocumentType
    {
        Order = 960,
        Complaint = 3584,
        Quote = 8960,
        Payment = 737,
        Delivery = 340,
        Inquiry = 11008
    }
}
