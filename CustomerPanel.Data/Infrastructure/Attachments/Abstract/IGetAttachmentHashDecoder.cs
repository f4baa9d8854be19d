/*
 * Turns an attachment hash string back into the identifiers held in a decode response.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    using CustomerPanel.Data.Infrastructure.Attachments.Concrete;

    public interface IGetAttachmentHashDecoder
    {
        IGetAttachmentHashDecodeResponse DecodeHash(string hash);
    }
}
