/*
 * Serves the promotion list and the details of one promotion for the current customer, each
 * optionally narrowed by a full-text search whose matching ids go to the database query. Both
 * methods return an anonymous object holding the data and a HasNext flag. HasNext is set when the
 * query returns more rows than take, and the surplus row is then dropped. Values read from the
 * application settings are attached to the results.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.IndexServiceInterface;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class PromotionsRepositoryAltum : PromotionsRepositoryBase
    {
        public PromotionsRepositoryAltum(Helpers.ISqlConnectionManager manager, IConfigurationProvider configurationProvider)
            : base(manager, configurationProvider)
        {

        }

        public override async Task<dynamic> GetPromotionList(byte languageId, int customerId, int contactId, string searchText, int skip, int take, bool getFilter, bool updateFilter)
        {
            // Convert.ToByte gives 0 when the setting is missing and throws for non-numeric text
            // or for values above 255.
            var applicationId = Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]);

            List<ResultIds> ids = new List<ResultIds>();
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                int total; bool isFiltered;
                ids = FilterHelper.SearchLucene(searchText, Category.Discounts, out total, out isFiltered);
                // A searched phrase that finds nothing means there are no matches, so the database
                // is skipped. If the phrase was not searched, the query runs without a text filter.
                if (isFiltered && ids.Count == 0)
                    return new
                    {
                        List = new EmptyResult(),
                        HasNext = false,
                        ApplicationId = applicationId
                    };
            }

            var result = await Manager.Connection.GetPromotionList(ids, languageId, customerId, skip, take, Security.IdentityService.GetIdentity().CustomerGroupId);
            var dataCount = result.Set1.Count;
            // Example: with take 10, a result of 11 rows gives HasNext true and the 11th row is
            // removed; a result of 10 rows gives false and nothing is removed.
            var hasNext = dataCount > take;

            if (hasNext)
                result.Set1.RemoveAt(dataCount - 1);

            // Every returned row leaves with IsCyclic set to false and its Cyclic column removed,
            // whatever the database sent.
            foreach (var item in result.Set1)
            {
                item["IsCyclic"] = false;
                ((IDictionary<string, object>)item).Remove("Cyclic");
            }

            return new
            {
                List = result,
                HasNext = hasNext,
                ApplicationId = applicationId
            };
        }

        public override async Task<dynamic> GetPromotionDetails(byte languageId, int customerId, int promotionId, int groupId, string filter, bool isNameFiltered, bool isCodeFiltered, bool isProducerFiltered, bool isDescriptionFiltered, bool isBrandFiltered, int brandId, int warehouseId, bool onlyAvailable, bool filterInGroup, List<Data.Model.Feature> features, List<Data.Model.Feature> attributes, int skip, int? take, bool getFilter, bool updateFilter)
        {
            if (filter == null) filter = string.Empty;
            List<ResultIds> ids = new List<ResultIds>();
            if (!string.IsNullOrWhiteSpace(filter))
            {
                int total; bool isFiltered;
                // Details search the product category, while the list searches discounts.
                ids = FilterHelper.SearchLucene(filter, Category.Products, out total, out isFiltered);

                if (isFiltered && ids.Count == 0)
                    return new
                    {
                        Promotion = new EmptyResult(),
                        HasNext = false
                    };
            }
            // The ERP language id is mapped by casting languageId to ApplicationLanguage.
            var items = await Manager.Connection.GetPromotionDetails(ids, languageId,
                customerId, promotionId, groupId, warehouseId, onlyAvailable, filterInGroup, features, attributes, skip, take, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), Security.IdentityService.GetIdentity().CustomerGroupId);

            // Paging applies to the fifth result set. Row 0 of Set4 receives CartCount and
            // ApplicationId; Add throws if that row already has either key, and indexing throws if
            // Set4 is empty.
            var dataCount = items.Set5.Count;

            // take is nullable. When take is null the lifted comparison is false, so HasNext is
            // false and no row is removed.
            var hasNext = dataCount > take;
            ((IDictionary<string, object>)items.Set4[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
            ((IDictionary<string, object>)items.Set4[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
            if (hasNext)
                items.Set5.RemoveAt(dataCount - 1);

            return new
            {
                Promotion = items,
                HasNext = hasNext
            };
        }

        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var id = Security.IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(
                new Infrastructure.Configuration.Concrete.CustomerIdentifier(id.CustomerId, id.CustomerGroupId));
        }
    }
}
