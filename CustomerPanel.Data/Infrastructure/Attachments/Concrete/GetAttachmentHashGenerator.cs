namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using System;
    using Helpers;
    using Abstract;

    /// <summary>
    /// Encrypts the request's input, so the hash goes out as the customerData token of an attachment
    /// link and FileHandler decrypts it before GetAttachmentHashDecoder reads the fields.
    /// </summary>
    public class GetAttachmentHashGenerator : IGetAttachmentHashGenerator
    {
        public IGetAttachmentHashGenerateResponse GenerateHash(
            IGetAttachmentHashGenerateRequest getAttachmentHashGenerateRequest)
        {
            try
            {
                return new GetAttachmentHashGenerateResponse(
                    CryptoHelper.EncryptAndSave(getAttachmentHashGenerateRequest.PrepareInputToHash()));
            }
            catch (Exception)
            {
                return new GetAttachmentHashGenerateResponse();
            }
        }
    }
}
