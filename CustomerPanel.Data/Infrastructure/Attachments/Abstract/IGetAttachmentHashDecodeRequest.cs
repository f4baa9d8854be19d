/*
 * Carries the hash string that an attachment hash decoder takes as input.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    public interface IGetAttachmentHashDecodeRequest
    {
        string Hash { get; }
    }
}
