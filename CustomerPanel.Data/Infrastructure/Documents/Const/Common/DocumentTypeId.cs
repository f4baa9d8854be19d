/*
 * Lists the common document types, numbered 1 to 6, shared across the system-specific codes.
 */
namespace CustomerPanel.Data.Infrastructure.Documents.Const.Common
{
    public enum DocumentTypeId
    {
        Order = 1,
        Quote,
        Inquiry,
        Payment,
        Complaint,
        Delivery
    }
}
