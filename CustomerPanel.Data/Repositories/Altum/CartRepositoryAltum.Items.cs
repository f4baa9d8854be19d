/*
 * Fetches cart item data for a customer and contact by forwarding each call to database methods on
 * Manager.Connection, adding the current identity's customer group id and a 600-second command
 * timeout.
 */
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
        #region OVERRIDED METH
        public override async Task<Results<object, object, object>> GetCartItemDetails(byte languageId,  int customerId, int contactId, byte cartId, int itemId)
        {
            // The application language id is cast to ApplicationLanguage and mapped to its ERP
            // language id before the query runs, and the result holds three result sets.
            return await Manager.Connection.GetCartItemDetails(customerId, contactId, cartId, itemId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId), IdentityService.GetIdentity().CustomerGroupId, 600);
        }

        public override async Task<Results<object>> GetCartItemsWithExceededStates(byte languageId,  int customerId, int contactId, byte cartId)
        {
            // Here languageId is passed through without ERP mapping, and null fills the argument
            // just before the timeout.
            return await Manager.Connection.GetCartItemsWithExceededStates(languageId, customerId, contactId, cartId, IdentityService.GetIdentity().CustomerGroupId, null, 600);
        }

        public override async Task<Results<object, object>> GetArticlesToCart(byte languageId, int customerId, int documentType, int documentId)
        {
            // This uses the same ERP language mapping as the item details call and returns two
            // result sets.
            return await Manager.Connection.GetArticlesToCart(customerId, documentType, documentId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId), IdentityService.GetIdentity().CustomerGroupId, commandTimeout: 600);
        }
        #endregion
    }
}
