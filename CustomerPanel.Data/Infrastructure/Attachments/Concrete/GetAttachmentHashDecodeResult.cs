/*
 * Holds the fields read back from an attachment hash, together with the application format they
 * belong to. The five-argument public constructor marks the result as XL and leaves
 * CustomerGroupId at 0. The six-argument one marks it as Altum and also sets the customer group.
 * Both go through the private constructor, so the shared fields are assigned in one place.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using Helpers;
    using Abstract;

    public class GetAttachmentHashDecodeResult : IGetAttachmentHashDecodeResponse
    {
        private GetAttachmentHashDecodeResult(
            int attachmentId,
            int language,
            int customerId,
            int objectId,
            int objectTypeId,
            ApplicationType applicationType)
        {
            AttachmentId = attachmentId;
            CustomerId = customerId;
            ObjectId = objectId;
            ObjectTypeId = objectTypeId;
            ApplicationType = applicationType;
            LanguageId = language;
        }

        public GetAttachmentHashDecodeResult(
            int attachmentId,
            int language,
            int customerId,
            int objectId, 
            int objectTypeId) 
            : this(attachmentId, language, customerId, objectId, objectTypeId, ApplicationType.XL)
        {
        }

        public GetAttachmentHashDecodeResult(
            int attachmentId,
            int language,
            int customerId,
            int customerGroupId,
            int objectId,
            int objectTypeId)
            : this(attachmentId, language, customerId, objectId, objectTypeId, ApplicationType.Altum)
        {
            // Set after the chained private constructor has run, because that constructor has no
            // customer group parameter.
            CustomerGroupId = customerGroupId;
        }

        public int CustomerId { get; }

        public int CustomerGroupId { get; }

        public int ObjectId { get; }

        public int ObjectTypeId { get; }

        public ApplicationType ApplicationType { get; }

        public int AttachmentId { get; }

        public int LanguageId { get; }
    }
}
