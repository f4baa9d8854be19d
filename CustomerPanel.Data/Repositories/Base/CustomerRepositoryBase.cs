/*
 * Loads customer data through the manager's connection. Details are fetched with both the
 * application language and its mapped ERP language, then each attachment row in the second result
 * set gets a generated hash before the result is returned. Contacts pass through unchanged.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class CustomerRepositoryBase : RepositoryBase, ICustomerRepository
    {
        protected readonly IGetAttachmentHashGenerator _getAttachmentHashGenerator;
        protected readonly IConfigurationProvider _configurationProvider;

        public abstract Task<Insight.Database.Results<dynamic, dynamic, dynamic, dynamic, dynamic>> GetHeaderParameters(int customerId, int contactId);
        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

        public CustomerRepositoryBase(ISqlConnectionManager manager, IGetAttachmentHashGenerator getAttachmentHashGenerator,
            IConfigurationProvider configurationProvider) : base(manager)
        {
            _getAttachmentHashGenerator = getAttachmentHashGenerator;
            _configurationProvider = configurationProvider;
        }

        public virtual async Task<Insight.Database.Results<dynamic, dynamic, dynamic, dynamic>> GetCustomerDetails(byte languageId, int customerId, int contactId)
        {
            // The byte language id is cast to ApplicationLanguage to look up the ERP-side id, so
            // both ids reach the query.
            var response = await Manager.Connection.GetCustomerDetails(languageId, customerId, contactId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), null, null, 600);

            // Rows are changed in place, so the hashes travel inside the returned response itself.
            foreach (dynamic attachment in response.Set2)
            {
                int attachmentId = (int)attachment["Id"];
                // Each hash request ties the attachment to the current identity, the customer, the
                // attachment-category type and the language.
                var hashResponse = _getAttachmentHashGenerator.GenerateHash(new GetAttachmentHashGenerateXlRequest(attachmentId, IdentityService.GetIdentity(), customerId, (byte)AttachmentType.AttachmentCategory, languageId));

                // When generation fails, the row simply has no CustomerData entry; Add rejects a
                // row that already has that key.
                if (hashResponse.Success)
                {
                    ((IDictionary<string, object>)attachment).Add("CustomerData", hashResponse.Hash);
                }
            }

            return response;
        }

        public virtual async Task<Insight.Database.Results<dynamic>> GetCustomerContacts(byte languageId, int customerId)
        {
            // Only the customer id filters the contacts, and the other filters are left null.
            return await Manager.Connection.GetCustomerContacts(customerId, null, null, null, null, 600);
        }
    }
}
