/*
 * Builds an attachment link for a signed-in customer with GetAttachmentHashGenerator, then
 * decrypts it with CryptoHelper and decodes it. GetAttachmentsDataValidator must accept the link
 * only for the customer who is signed in, and only for the XL flavour.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Principal;
using System.Web;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Security;
using Xunit;

namespace CustomerPanel.Tests
{
    /// <summary>The attachment link of the customer details (XL, the flavour of a host without ApplicationId).</summary>
    public class CustomerRuleTests
    {
        private static string Link(int customerId)
        {
            // SignedInRequest.Start makes this customer the current one while the hash is
            // generated. The same customer id goes into the request.
            var hash = new GetAttachmentHashGenerator().GenerateHash(new GetAttachmentHashGenerateXlRequest(2, SignedInRequest.Start(customerId), customerId, (byte)AttachmentType.AttachmentCategory, 1));
            Assert.True(hash.Success);
            return hash.Hash;
        }

        [Fact]
        public void ALinkDecodesToWhatItWasMadeOfAndIsValidForItsCustomer()
        {
            var decoded = new GetAttachmentHashDecoder().DecodeHash(CryptoHelper.Decrypt(Link(1)));
            // The decoded fields come back in this order: attachment 2, language 1, customer 1,
            // object 1 and object type 32.
            Assert.Equal(new[] { 2, 1, 1, 1, 32 }, new[] { decoded.AttachmentId, decoded.LanguageId, decoded.CustomerId, decoded.ObjectId, decoded.ObjectTypeId });
            Assert.Equal(ApplicationType.XL, decoded.ApplicationType);
            Assert.True(new GetAttachmentsDataValidator().IsValid(decoded).Success);
        }

        [Fact]
        public void ALinkOfAnotherCustomerOrAnotherFlavourIsRefused()
        {
            var foreign = new GetAttachmentHashDecoder().DecodeHash(CryptoHelper.Decrypt(Link(2)));
            // The link was made for customer 2, but customer 1 is now signed in, so validation
            // fails.
            SignedInRequest.Start(1);
            Assert.False(new GetAttachmentsDataValidator().IsValid(foreign).Success);
            // A result built directly, rather than decoded from an XL link, is refused even for
            // the signed-in customer.
            Assert.False(new GetAttachmentsDataValidator().IsValid(new GetAttachmentHashDecodeResult(2, 1, 1, 1, 1, 32)).Success);
        }
    }
}
