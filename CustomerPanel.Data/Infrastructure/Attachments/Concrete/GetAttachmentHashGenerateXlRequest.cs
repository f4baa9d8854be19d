/*
 * Carries the identifiers for an XL attachment and renders them as the five-field comma-separated
 * text that is later hashed.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using CustomerPanel.Security;
    using Helpers;
    using Abstract;

    public class GetAttachmentHashGenerateXlRequest : IGetAttachmentHashGenerateRequest
    {
        public GetAttachmentHashGenerateXlRequest(
            int attachmentId,
            CpIdentity identity,
            int objectId,
            int objectTypeId,
            int languageId)
        {
            AttachmentId = attachmentId;
            CustomerId = identity.CustomerId;
            ObjectId = objectId;
            ObjectTypeId = objectTypeId;
            LanguageId = languageId;
        }

        public int CustomerId { get; private set; }

        /// <summary>
        /// Never assigned in this class, so it stays 0; the XL text has no customer group field.
        /// </summary>
        public int CustomerGroupId { get; private set; }

        public int ObjectId { get; private set; }

        public int ObjectTypeId { get; private set; }

        public ApplicationType ApplicationType
        {
            get { return ApplicationType.XL; }
        }

        public int AttachmentId { get; private set; }

        public int LanguageId { get; private set; }

        public string PrepareInputToHash()
        {
            // The order must match the positions DecodeXlHash reads: attachment, language,
            // customer, object, object type, e.g. "12,1,500,7,3".
            return $"{AttachmentId},{LanguageId},{CustomerId},{ObjectId},{ObjectTypeId}";
        }
    }
}
