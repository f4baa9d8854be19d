/*
 * Forwards tree and warehouse lookups to connection methods, adding the current identity's
 * customer group to each call so results depend on who is signed in as well as on the arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        /// <summary>
        /// The byte language id is cast to the application language enum to find its ERP language
        /// id, and the default language's ERP id is passed alongside it.
        /// </summary>
        public override async Task<Results<dynamic, dynamic>> GetTree(byte languageId, int customerId, int groupId)
        {
            return await Manager.Connection.GetTree(
                languageId,
                customerId,
                groupId,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage) languageId), 
                ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(),
                IdentityService.GetIdentity().CustomerGroupId,
                null,
                600);
        }

        public override async Task<IEnumerable<dynamic>> GetWarehouses(int customerId, int contactId)
        {
            // Unlike GetTree, no language ids are sent; the customer group again comes from the
            // identity, not from customerId.
            return await Manager.Connection.GetWarehouses(customerId, contactId, IdentityService.GetIdentity().CustomerGroupId, null, null, 600);
        }
    }
}
