/*
 * Holds internal numeric document type codes; only four of the six common types have one here.
 */
namespace CustomerPanel.Data.Infrastructure.Documents.Const.Altum
{
    internal enum AltumDocumentType
    {
        Order = 13,
        Quote = 47,
        Inquiry = 54,
        Payment = 737
    }
}
