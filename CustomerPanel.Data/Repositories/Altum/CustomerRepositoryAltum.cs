/*
 * Loads a customer's details, header parameters and contacts through database calls on the shared
 * connection, and supplies that customer's configuration. Each call pairs the caller's language id
 * with its ERP language id and the default language's ERP id, and adds the customer group of the
 * current identity. GetCustomerDetails then reworks the returned rows before handing them back:
 * top banner rows gain an attachment hash, and main banner FromBinary values become strings.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Objects.Const.Altum;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class CustomerRepositoryAltum : CustomerRepositoryBase
    {
        public CustomerRepositoryAltum(ISqlConnectionManager manager, IGetAttachmentHashGenerator getAttachmentHashGenerator, IConfigurationProvider configurationProvider) : base(manager, getAttachmentHashGenerator, configurationProvider)
        {
        }

        public override async Task<Results<dynamic, dynamic, dynamic, dynamic>> GetCustomerDetails(byte languageId, int customerId, int contactId)
        {
            // The byte language id is cast to ApplicationLanguage only to look up its ERP
            // counterpart; the raw id is still passed first.
            var results = await Manager.Connection.GetCustomerDetails(languageId, customerId, contactId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), IdentityService.GetIdentity().CustomerGroupId, 600);

            // The pair is joined with a semicolon before encryption, e.g. customer 42 in group 3
            // gives "42;3".
            CryptoHelper.EncryptAndSave($"{customerId};{IdentityService.GetIdentity().CustomerGroupId}");

            foreach (var topBanner in results.Set2)
            {
                // A null Id, or one that cannot convert to int, fails this cast and aborts the
                // whole call.
                var id = (int)topBanner["Id"];
                // The hash request combines the banner id, the current identity, the customer id,
                // the Customer object type and the language.
                var getAttachmentHashGenerateResponse = _getAttachmentHashGenerator.GenerateHash(new GetAttachmentHashGenerateAltumRequest(id, IdentityService.GetIdentity(), customerId, (int)ObjectType.Customer, languageId));
                // When hash generation fails, the row is left without CustomerData. Add throws if
                // the row already carries that key.
                if (getAttachmentHashGenerateResponse.Success)
                {
                    ((IDictionary<string, object>)topBanner).Add("CustomerData", getAttachmentHashGenerateResponse.Hash);
                }
            }

            foreach (var mainBanner in results.Set3)
            {
                // The key check skips rows that lack the column, and null values are left as they
                // are.
                if (((IDictionary<string, object>)mainBanner).ContainsKey("FromBinary") && mainBanner["FromBinary"] != null)
                {
                    mainBanner["FromBinary"] = Convert.ToString(mainBanner["FromBinary"]);
                }
            }

            return results;
        }

        public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic>> GetHeaderParameters(int customerId, int contactId)
        {
            // Indexing Set1[0] throws if the first result set is empty. Convert.ToByte turns a
            // missing ApplicationId setting into 0 and throws on text that is not a number from 0
            // to 255.
            var result = await Manager.Connection.GetHeaderParameters(customerId, contactId, IdentityService.GetIdentity().CustomerGroupId, null, null, null, 600);
            ((IDictionary<string, object>)result.Set1[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
            return result;
        }

        public override async Task<Results<dynamic>> GetCustomerContacts(byte languageId, int customerId)
        {
            // The same language mapping as in GetCustomerDetails is used, and the rows are
            // returned without post-processing.
            return await Manager.Connection.GetCustomerContacts(customerId, languageId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), IdentityService.GetIdentity().CustomerGroupId, 600);
        }

        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            // The identity is read once, so the customer id and the group both come from the same
            // object.
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
        }
    }
}
