/*
 * Holds a generated hash and a flag telling whether generation succeeded.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    public interface IGetAttachmentHashGenerateResponse
    {
        bool Success { get; }
        string Hash { get; }
    }
}
