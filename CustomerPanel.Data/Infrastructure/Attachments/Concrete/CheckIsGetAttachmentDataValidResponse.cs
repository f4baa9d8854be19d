/*
 * Holds one success flag for an attachment data check: the parameterless constructor reports
 * failure, and the other stores the outcome it is given.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using Abstract;

    public class CheckIsGetAttachmentDataValidResponse : ICheckIsGetAttachmentDataValidResponse
    {
        public CheckIsGetAttachmentDataValidResponse()
        {
            Success = false;
        }

        public CheckIsGetAttachmentDataValidResponse(bool success)
        {
            Success = success;
        }

        public bool Success { get; private set; }
    }
}
