/*
 * Holds the identifiers recovered from an attachment hash: attachment, customer, customer group,
 * object and object type, language, and application type.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    using CustomerPanel.Data.Helpers;

    public interface IGetAttachmentHashDecodeResponse
    {
        int AttachmentId { get; }
        int CustomerId { get; }
        int CustomerGroupId { get; }
        int ObjectId { get; }
        int ObjectTypeId { get; }
        int LanguageId { get; }
        ApplicationType ApplicationType { get; }
    }
}
