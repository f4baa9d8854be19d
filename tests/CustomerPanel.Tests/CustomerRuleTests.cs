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
        /// <summary>A request signed in as a contact of the customer (the identity filled as sign-in fills it).</summary>
        internal static CpIdentity SignIn(int customerId, int groupId = 1)
        {
            var identity = (CpIdentity)FormatterServices.GetUninitializedObject(typeof(CpIdentity));
            identity.Identity = new GenericIdentity("C" + customerId + "|JAN", "Forms");
            identity.CustomerId = customerId;
            identity.CustomerGroupId = groupId;
            identity.ContactId = 1;
            // Under Mono a request's context reads the settings as a web application's: give it the test folder.
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".appPath", AppDomain.CurrentDomain.BaseDirectory);
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://localhost/", ""), new HttpResponse(new StringWriter()))
            {
                User = new CpPrincipal(identity)
            };
            return identity;
        }

        private static string Link(int customerId)
        {
            var hash = new GetAttachmentHashGenerator().GenerateHash(new GetAttachmentHashGenerateXlRequest(2, SignIn(customerId), customerId, (byte)AttachmentType.AttachmentCategory, 1));
            Assert.True(hash.Success);
            return hash.Hash;
        }

        [Fact]
        public void ALinkDecodesToWhatItWasMadeOfAndIsValidForItsCustomer()
        {
            var decoded = new GetAttachmentHashDecoder().DecodeHash(CryptoHelper.Decrypt(Link(1)));
            Assert.Equal(new[] { 2, 1, 1, 1, 32 }, new[] { decoded.AttachmentId, decoded.LanguageId, decoded.CustomerId, decoded.ObjectId, decoded.ObjectTypeId });
            Assert.Equal(ApplicationType.XL, decoded.ApplicationType);
            Assert.True(new GetAttachmentsDataValidator().IsValid(decoded).Success);
        }

        [Fact]
        public void ALinkOfAnotherCustomerOrAnotherFlavourIsRefused()
        {
            var foreign = new GetAttachmentHashDecoder().DecodeHash(CryptoHelper.Decrypt(Link(2)));
            SignIn(1);
            Assert.False(new GetAttachmentsDataValidator().IsValid(foreign).Success);
            Assert.False(new GetAttachmentsDataValidator().IsValid(new GetAttachmentHashDecodeResult(2, 1, 1, 1, 1, 32)).Success);
        }
    }
}
