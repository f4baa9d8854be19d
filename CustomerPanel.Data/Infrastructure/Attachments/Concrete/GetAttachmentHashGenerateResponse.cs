/*
 * Reports a generated attachment hash: the parameterless constructor means failure with Hash left
 * null, and passing a hash marks success.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using Abstract;

    public class GetAttachmentHashGenerateResponse : IGetAttachmentHashGenerateResponse
    {
        public GetAttachmentHashGenerateResponse()
        {
            Success = false;
        }

        public GetAttachmentHashGenerateResponse(string hash)
        {
            Hash = hash;
            Success = true;
        }

        public string Hash { get; private set; }

        public bool Success { get; private set; }
    }
}
