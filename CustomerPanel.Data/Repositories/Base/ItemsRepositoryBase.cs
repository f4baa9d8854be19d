/*
 * Provides the shared base for article data access, which concrete repositories extend. The list,
 * details, tree, warehouse, class-parameter, unit-converter and configuration queries are left
 * abstract. Filter-profile, dictionary, unit, parameter-value and CSV import availability lookups
 * are implemented here by calling extension methods on the manager's connection. Where these take
 * a language, its byte id is cast to ApplicationLanguage and converted to the matching ERP
 * language id, and both ids are sent together. Both GetPricesAsync overloads only throw, so a
 * derived class must override them before they can be used.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Xml.Linq;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Carts.CartsImport.Response.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.DatabaseAdditionalTypes;
using CustomerPanel.Data.Security;
using Insight.Database;
using System;
using System.Linq;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract partial class ItemsRepositoryBase : RepositoryBase, IItemsRepository
    {
        /// <summary>
        /// Injected through the constructor and available to derived classes.
        /// </summary>
        protected readonly IConfigurationProvider _configurationProvider;
        protected readonly IGetAttachmentHashGenerator _getAttachmentHashGenerator;

        public abstract Task<IGetArticleListResponse> GetArticleList(byte languageId, int customerId, int contactId,
            byte cartId, int groupId, string filter, int warehouseId, bool onlyAvailable, bool filterInGroup,
            List<Feature> features, List<Feature> attributes, int skip, int? take);

        public abstract Task<IGetArticleDetailsResponse> GetArticleDetails(byte languageId, int articleId,
            int customerId, int contactId, byte cartId, short unitNo, int? warehouseId, List<Feature> features);

        public abstract Task<Results<dynamic, dynamic>> GetTree(byte languageId, int customerId, int groupId);

        public abstract Task<IEnumerable<dynamic>> GetWarehouses(int customerId, int contactId);

        public abstract Task<IEnumerable<dynamic>> GetClassesParameters(byte languageId, bool onlyAvailable);

        public abstract Task<IGetUnitConverterResponse> GetUnitConverter(byte languageId, int customerId,
            int contactId, byte cartId, int articleId, short unitNo, List<Feature> features, int? warehouseId,
            decimal? quantity = null);

        protected abstract Task<IReadOnlyDictionary<string, dynamic>> GetConfiguration();

        protected ItemsRepositoryBase(ISqlConnectionManager manager, IConfigurationProvider configurationProvider,
            IGetAttachmentHashGenerator getAttachmentHashGenerator) : base(manager)
        {
            _configurationProvider = configurationProvider;
            _getAttachmentHashGenerator = getAttachmentHashGenerator;
        }

        public virtual async Task<int?> AddFilterProfile(int? filterId, int customerId, int contactId, byte pageId,
            string name, XDocument filter)
        {
            // Sends the filter as XML together with the owner and page ids, and returns the
            // nullable id that the connection call yields.
            return await Manager.Connection.AddFilterProfile(filterId, customerId, contactId, pageId, name, filter, null,
                600);
        }

        public virtual async Task<Results<dynamic>> GetFilterProfile(byte languageId, int customerId, int contactId,
            byte pageId, int? id, int? isDefaultGlobal)
        {
            // Passes a fixed false as the flag between the profile id and isDefaultGlobal, so
            // callers cannot choose that option.
            return await Manager.Connection.GetFilterProfile(languageId, customerId, contactId, pageId, id, false, isDefaultGlobal,
                null, 600);
        }
        
        public virtual async Task<IEnumerable<dynamic>> GetFilterProfiles(int customerId, int contactId, byte pageId)
        {
            return await Manager.Connection.GetFilterProfiles(customerId, contactId, pageId, null, 600);
        }
        
        public virtual async Task<bool> RemoveFilterProfile(int filterId)
        {
            return await Manager.Connection.RemoveFilterProfile(filterId, null, 600);
        }

        public virtual async Task<IEnumerable<dynamic>> GetDictionaryCategory(byte languageId, int dictionaryId)
        {
            // The same language is sent twice, once as the application id and once mapped to its
            // ERP id through ActiveLanguagesHolder.
            return await Manager.Connection.GetDictionaryCategory(languageId, dictionaryId,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId(
                    (ApplicationLanguage) languageId), 600);
        }

        public virtual async Task<IEnumerable<dynamic>> GetUnits(byte languageId, IList<int> articleIds)
        {
            // Each article id is wrapped in IntegerDatabase, the element type the connection
            // method takes for id lists. For example, ids [3, 8] are sent as two IntegerDatabase
            // items.
            return await Manager.Connection.GetUnits(languageId,
                articleIds.Select(r => new IntegerDatabase(r)).ToList(),
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage) languageId),
                600);
        }

        public virtual async Task<IEnumerable<dynamic>> GetUnits(byte languageId, int articleId)
        {
            // Delegates to the list overload with a one-item list, so articleId 42 runs the same
            // query as GetUnits(languageId, [42]).
            return await GetUnits(languageId, new List<int>() { articleId });
        }

        public virtual async Task<IEnumerable<dynamic>> GetValuesParameter(byte languageId, byte parameterType,
            int parameterClassId)
        {
            // Only when the application type is Altum is the ERP id of the default language also
            // sent. Otherwise that argument is null.
            return await Manager.Connection.GetValuesParameter(languageId, parameterType, parameterClassId,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage) languageId),
                AppSettings.GetApplicationType == ApplicationType.Altum
                    ? ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId()
                    : (int?) null, 600);
        }

        public virtual async Task<IGetArticlePriceAndStockLevelResponse> GetPricesAsync(int customerId, int contactId, int articleId, double quantity,
            int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath,
            int withoutKgo, int warehouseId, int reverseCharge, byte vatDirection, int precision,
            int quantityPriceValue, int priceCalculatedDiscount, List<Feature> features, byte languageId)
        {
            // Because the method is async, the exception is stored in the returned task and
            // surfaces when the caller awaits it, not at the call itself.
            throw new NotImplementedException("This method should be called on a specific class implementation!");
        }
        
        public virtual async Task<IGetArticlePriceAndStockLevelResponse> GetPricesAsync(int customerId, int contactId, int articleId, string unit, List<Feature> features, int? warehouseId)
        {
            throw new NotImplementedException("This method should be called on a specific class implementation!");
        }
        
        public virtual async Task<GetUnitsIdAndCheckProductAvailabilityResponse> GetUnitsIdAndCheckProductAvailability(
            List<ProductIdWithUnit> productIdWithUnits, int languageId, List<int> productsId, int customerId,
            int contactId)
        {
            // Duplicates are removed, judged by the element type's equality, so each entry is sent
            // once. For example, productsId [5, 5, 7] becomes [5, 7]. A null list makes Distinct
            // throw ArgumentNullException.
            productIdWithUnits = productIdWithUnits.Distinct().ToList();
            productsId = productsId.Distinct().ToList();
            // The customer group is read from the current identity, not taken from a parameter.
            var results = await Manager.Connection.ImportFromCsvCheckUnitsAndProductsAvailability(languageId,
                productIdWithUnits,
                productsId.Select(x => new IntegerDatabase(x)).ToList(),
                customerId,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage) languageId),
                contactId,
                IdentityService.GetIdentity().CustomerGroupId,
                null);
            // The first result set maps each (ProductId, UnitName) pair to its No column, and a
            // database null becomes null. ToDictionary throws if two rows share the same pair.
            IReadOnlyDictionary<ProductIdWithUnit, int?> products =
                new Dictionary<ProductIdWithUnit, int?>(results.Set1.ToDictionary(
                    row => new ProductIdWithUnit(row["ProductId"], row["UnitName"]), row => Convert.IsDBNull(row["No"]) ? (int?) null : (int?) row["No"]));
            // The second result set maps each product id in Value to its Result flag. The direct
            // casts throw if either column is null.
            IReadOnlyDictionary<int, bool> checkAvailability = new ReadOnlyDictionary<int, bool>(
                results.Set2.ToDictionary(x => (int) x["Value"], x => (bool) x["Result"]));
            

            return new GetUnitsIdAndCheckProductAvailabilityResponse(products, checkAvailability);
        }
    }
}
