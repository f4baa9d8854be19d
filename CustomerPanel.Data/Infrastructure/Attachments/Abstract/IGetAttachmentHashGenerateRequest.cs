/*
 * A request builds its own input string for hashing through PrepareInputToHash.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    public interface IGetAttachmentHashGenerateRequest
    {
        string PrepareInputToHash();
    }
}
