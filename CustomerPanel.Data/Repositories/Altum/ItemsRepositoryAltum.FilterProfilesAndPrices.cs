using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace CustomerPanel.Data.Repositories.Altum
{
    /// <summary>
    /// Represents repository dedicated for <see cref="IndexService.IndexServiceManagerAltum"/>
    /// </summary>
    /// <seealso cref="CustomerPanel.Data.Repositories.Base.ItemsRepositoryBase" />
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        /// <summary>
        /// Gets all classes with parameters and subparameters (each subparameters has value and parameter id)
        /// <para>Contract procedure name is [B2B_GetClassesParameters]</para>
        /// </summary>
        /// <param name="languageId">The language identifier.</param>
        /// <param name="onlyAvailable">if set to <c>true</c> it gets only avaliable parameters and subparameters.</param>
        /// <returns></returns>
        public async override Task<IEnumerable<dynamic>> GetClassesParameters(byte languageId, bool onlyAvailable)
        {
            // The language id is passed twice: as the panel's own id, and mapped to the ERP
            // language id. The ERP default language id is passed too, presumably so the procedure
            // has a fallback for names that are not translated.
            return await Manager.Connection.GetClassesParameters(languageId, onlyAvailable, erpLanguageId: ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), defaultLanguageId: ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// Adds or updates filter profile.
        /// </summary>
        /// <param name="filterId">The filter identifier.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="contactId">The contact identifier.</param>
        /// <param name="pageId">The page identifier where filter profile is used.</param>
        /// <param name="name">The filter profile name.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public async override Task<int?> AddFilterProfile(int? filterId, int customerId, int contactId, byte pageId, string name, XDocument filter)
        {
            // A null filterId is how the call asks for an insert; the returned id may be null.
            return await Manager.Connection.AddFilterProfile(filterId, customerId, contactId, pageId, name, filter, customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// Gets filter profile (profile is made up of profile data and profile details)
        /// <para>Contract procedure name is [B2B_GetFilterProfile]</para>
        /// </summary>
        /// <param name="languageId">The language identifier.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="contactId">The contact identifier.</param>
        /// <param name="pageId">The page identifier where filter profile is used.</param>
        /// <param name="id">The filterId.</param>
        /// <param name="isDefaultGlobal">Get default filter profile if the filter identifier is not set (0 - the default filter profile for user's account is fetched, 1 - the global default filter profile is fetched).</param>
        /// <returns></returns>
        public async override Task<Results<dynamic>> GetFilterProfile(byte languageId, int customerId, int contactId, byte pageId, int? id, int? isDefaultGlobal)
        {
            // The false argument is fixed for this repository and is never exposed to callers.
            // When id is null, isDefaultGlobal picks between the account default (0) and the
            // global default (1).
            return await Manager.Connection.GetFilterProfile(languageId, customerId, contactId, pageId, id, false, isDefaultGlobal, customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// Gets all filter profiles (each profile is made up of profile data and profile details)
        /// <para>Contract procedure name is [B2B_GetFilterProfiles]</para>
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="contactId">The contact identifier.</param>
        /// <param name="pageId">The page identifier where filter profile is used.</param>
        /// <returns></returns>
        public async override Task<IEnumerable<dynamic>> GetFilterProfiles(int customerId, int contactId, byte pageId)
        {
            return await Manager.Connection.GetFilterProfiles(customerId, contactId, pageId, customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// Removes filter profile by its Id.
        /// <para>Contract procedure name is [B2B_DeleteFilterProfile]</para>
        /// </summary>
        /// <param name="filterId">The filterId.</param>
        /// <returns></returns>
        public async override Task<bool> RemoveFilterProfile(int filterId)
        {
            // Only the filter id and the current customer group are passed, so the call does not
            // check which contact owns the profile.
            return await Manager.Connection.RemoveFilterProfile(filterId, customerGroupId: IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// Gets article price and stock level by given warehouse.
        /// </summary>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="contactId">The contact identifier.</param>
        /// <param name="articleId">The article identifier.</param>
        /// <param name="unit">The being previewed article unit.</param>
        /// <param name="features">The features.</param>
        /// <param name="warehouseId">The warehouse identifier.</param>
        /// <returns></returns>
        public async override Task<IGetArticlePriceAndStockLevelResponse> GetPricesAsync(int customerId, int contactId, int articleId, string unit, List<Feature> features, int? warehouseId)
        {
            var configAltum = await GetConfiguration();
            // A missing ShowState setting leaves showState null rather than false, so
            // ConvertPricesAndStockLevel can tell "not configured" apart from "explicitly off".
            bool? showState = configAltum["ShowState"] != null ? Convert.ToBoolean(configAltum["ShowState"]) : (bool?)null;

            // The customer group comes from the current identity, not from the parameters, so
            // prices and stock always follow the logged-in user's group even when customerId and
            // contactId name someone else.
            var result = await Manager.Connection
                           .GetArticlePricesAndStockLevel(customerId, contactId, articleId, warehouseId, features, IdentityService.GetIdentity().CustomerGroupId, unit);

            // Set1 must hold at least one row; an empty first result set makes this index throw.
            // Prices and stock are converted only when the item is in the customer's current price
            // list, otherwise the raw row is passed on unchanged.
            if (Convert.ToBoolean(result.Set1[0]["ItemExistsInCurrentPriceList"]))
                ConvertPricesAndStockLevel(result.Set1[0], showState);

            // The same price-list flag is read again and handed to the response, so it can tell an
            // unpriced item from a priced one.
            return new GetArticlePriceAndStockLevelResponse(result, Convert.ToBoolean(result.Set1[0]["ItemExistsInCurrentPriceList"]));
        }
    }
}
