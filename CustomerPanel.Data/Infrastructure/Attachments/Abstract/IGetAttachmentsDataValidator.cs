/*
 * Validates the output of an attachment hash decoder, so a hash is decoded first and its
 * identifiers are checked afterwards.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    using CustomerPanel.Data.Infrastructure.Attachments.Concrete;

    public interface IGetAttachmentsDataValidator
    {
        ICheckIsGetAttachmentDataValidResponse IsValid(IGetAttachmentHashDecodeResponse getAttachmentHashDecodeResponse);
    }
}
