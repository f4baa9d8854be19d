namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using CustomerPanel.Data.Security;
    using Helpers;
    using Abstract;

    /// <summary>
    /// An attachment link is valid only for the signed-in customer it was made for (and, in Altum, its
    /// customer group), on the ERP backend that made it.
    /// </summary>
    public class GetAttachmentsDataValidator : IGetAttachmentsDataValidator
    {
        public ICheckIsGetAttachmentDataValidResponse IsValid(IGetAttachmentHashDecodeResponse getAttachmentHashDecodeResponse)
        {
            var identity = IdentityService.GetIdentity();
            if (identity == null || getAttachmentHashDecodeResponse.ApplicationType != AppSettings.GetApplicationType)
            {
                return new CheckIsGetAttachmentDataValidResponse();
            }

            return new CheckIsGetAttachmentDataValidResponse(
                getAttachmentHashDecodeResponse.CustomerId == identity.CustomerId
                && (getAttachmentHashDecodeResponse.ApplicationType == ApplicationType.XL
                    || getAttachmentHashDecodeResponse.CustomerGroupId == identity.CustomerGroupId));
        }
    }
}
