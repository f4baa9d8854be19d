/*
 * Turns comma-separated attachment text back into a decode result. The XL or Altum field layout is
 * chosen from the application's configured type, not from the text itself.
 */
namespace CustomerPanel.Data.Infrastructure.Attachments.Concrete
{
    using Helpers;
    using Abstract;

    public class GetAttachmentHashDecoder : IGetAttachmentHashDecoder
    {
        public IGetAttachmentHashDecodeResponse DecodeHash(string hash)
        {
            // The layout comes only from configuration, so decoding a five-field XL string while
            // the application is set to Altum throws when index 5 is read.
            return AppSettings.GetApplicationType == ApplicationType.XL
                ? DecodeXlHash(hash)
                : DecodeAltumHash(hash);
        }

        private IGetAttachmentHashDecodeResponse DecodeXlHash(string hash)
        {
            string[] hashSplit = hash.Split(',');

            // Fields are positional: "12,1,500,7,3" gives attachment 12, language 1, customer 500,
            // object 7 and object type 3. int.Parse throws on a non-numeric field, and any extra
            // fields are ignored.
            int attachmentId = int.Parse(hashSplit[0]);
            int languageid = int.Parse(hashSplit[1]);
            int customerId = int.Parse(hashSplit[2]);
            int objectId = int.Parse(hashSplit[3]);
            int objectTypeId = int.Parse(hashSplit[4]);


            return new GetAttachmentHashDecodeResult(attachmentId, languageid, customerId, objectId, objectTypeId);
        }

        private IGetAttachmentHashDecodeResponse DecodeAltumHash(string hash)
        {
            string[] hashSplit = hash.Split(',');

            int attachmentId = int.Parse(hashSplit[0]);
            int languageid = int.Parse(hashSplit[1]);
            int customerId = int.Parse(hashSplit[2]);
            int customerGroupId = int.Parse(hashSplit[3]);
            int objectId = int.Parse(hashSplit[4]);
            int objectTypeId = int.Parse(hashSplit[5]);


            return new GetAttachmentHashDecodeResult(attachmentId, languageid, customerId, customerGroupId, objectId, objectTypeId);
        }
    }
}
