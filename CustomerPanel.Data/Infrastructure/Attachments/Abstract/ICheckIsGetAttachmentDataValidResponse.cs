/*
 * Reports, as a single flag, whether decoded attachment data passed validation.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Abstract
{
    public interface ICheckIsGetAttachmentDataValidResponse
    {
        bool Success { get; }
    }
}
