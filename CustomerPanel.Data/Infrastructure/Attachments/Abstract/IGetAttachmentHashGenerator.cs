/*
 * Produces a hash response from a request that supplies its own input string through
 * PrepareInputToHash.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    public interface IGetAttachmentHashGenerator
    {
        IGetAttachmentHashGenerateResponse GenerateHash(
            IGetAttachmentHashGenerateRequest getAttachmentHashGenerateRequest);
    }
}
