/*
 * Carries the attachment, customer, customer group, object and language identifiers for an Altum
 * attachment and renders them as the six-field comma-separated text that is later hashed.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using CustomerPanel.Security;
    using Helpers;
    using Abstract;

    public class GetAttachmentHashGenerateAltumRequest : IGetAttachmentHashGenerateRequest
    {
        public GetAttachmentHashGenerateAltumRequest(
            int attachmentId, 
            CpIdentity identity,
            int objectId,
            int objectTypeId,
            int languageId)
        {
            AttachmentId = attachmentId;
            // The customer and group ids are copied from the identity at construction, so later
            // changes to the identity are not reflected here.
            CustomerId = identity.CustomerId;
            CustomerGroupId = identity.CustomerGroupId;
            ObjectId = objectId;
            ObjectTypeId = objectTypeId;
            LanguageId = languageId;
        }

        public int CustomerId { get; private set; }

        public int CustomerGroupId { get; private set; }

        public int ObjectId { get; private set; }

        public int ObjectTypeId { get; private set; }

        public int LanguageId { get; private set; }

        public ApplicationType ApplicationType
        {
            get { return ApplicationType.Altum; }
        }

        public int AttachmentId { get; private set; }

        public string PrepareInputToHash()
        {
            // The field order must match the positions DecodeAltumHash reads: attachment,
            // language, customer, group, object, object type.
            return $"{AttachmentId},{LanguageId},{CustomerId},{CustomerGroupId},{ObjectId},{ObjectTypeId}";
        }
    }
}
