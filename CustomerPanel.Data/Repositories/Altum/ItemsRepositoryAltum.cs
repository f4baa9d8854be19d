/*
 * Lists a customer's articles and converts an article's units against the ERP database, on top of
 * the shared repository base. A non-blank search phrase first goes through the Lucene helper, and
 * the ids it returns decide which stored query runs: the filtered one or the unfiltered one.
 * Settings read through GetConfiguration switch discounts, codes and images on or off, and the
 * caller's customer group is read from IdentityService for each query. Raw result sets are turned
 * into response objects by the base conversion helpers.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ArticleListResponse = CustomerPanel.Data.Infrastructure.Article.GettingList.Concrete.GetArticleListResponse;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        public ItemsRepositoryAltum( ISqlConnectionManager manager, IConfigurationProvider configurationProvider, IGetAttachmentHashGenerator getAttachmentHashGenerator )
            : base( manager, configurationProvider, getAttachmentHashGenerator )
        {
        }

        /// <summary>
        /// Paging works by comparing the row count with take: the response carries a hasMore flag
        /// and at most the surplus row is dropped, so callers learn about a next page without a
        /// separate count query.
        /// </summary>
        public override async Task<IGetArticleListResponse> GetArticleList(byte languageId, int customerId, int contactId, byte cartId, int groupId, string filter, int warehouseId, bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take)
        {
            // A null filter becomes empty, so the whitespace check below and the filter passed to
            // the search never see null.
            filter = filter ?? string.Empty;

            var ids = new List<ResultIds>();

            if ( !string.IsNullOrWhiteSpace( filter ) )
            {
                int total;
                // The category is left at its default, so the search is not narrowed to one
                // category; total is not used afterwards.
                ids = FilterHelper.SearchLucene( filter, default( Category ), out total, out var isFiltered );
                // A searched phrase that matches nothing ends here with an empty list
                // instead of falling through to the unfiltered query, which would return every
                // article.
                if ( isFiltered && ids.Count == 0 )
                {
                    return new ArticleListResponse( false, new EmptyResult() );
                }
            }

            var configuration = await GetConfiguration();

            bool calculateDiscount = Convert.ToBoolean( configuration[ "CalculateDiscount" ] );
            // The nullable result is passed as is, so a language with no ERP counterpart reaches
            // the stored query as null.
            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            Results<dynamic, dynamic, dynamic> results;
            // No ids here means either no phrase or a search that did not filter, so the whole
            // group is queried; a phrase that filtered to nothing has already returned.
            if (ids.Count == 0)
            {
                results = (Results<object, object, object, object>)await Manager.Connection.GetArticleList( ids, customerId, contactId, cartId, groupId, warehouseId, onlyAvailable, filterInGroup, features, attributes,
                            skip, take, erpLanguageId, calculateDiscount, IdentityService.GetIdentity().CustomerGroupId ); // Call without filter.
            }
            else
            {
                results = (Results<object, object, object, object>)await Manager.Connection.GetFilteredArticleList(ids, customerId, contactId, cartId, groupId, warehouseId, onlyAvailable, filterInGroup, features, attributes,
                            skip, take, erpLanguageId, calculateDiscount, IdentityService.GetIdentity().CustomerGroupId ); // Call with filter.
            }

            int hits = results.Set1.Count;
            // With take = 20 and 21 rows, hasMore is true and the 21st row is removed below; with
            // take null the lifted comparison is false, so nothing is trimmed.
            bool hasMore = hits > take;

            // The access flag sits in the first row of the second result set and is checked before
            // trimming; without access, no rows are returned at all.
            if ( !Convert.ToBoolean( results.Set2[ 0 ][ "groupAvailable" ] ) )
            {
                return new Infrastructure.Article.GettingList.Concrete.GetArticleListNoAccessResponse();
            }

            if ( hasMore ) // Remove last item
            {
                results.Set1.RemoveAt( hits - 1 );
            }

            var showCode = Convert.ToBoolean(configuration["ShowCode"]);
            var showState = Convert.ToBoolean(configuration["ShowState"]);
            var showImages = Convert.ToBoolean(configuration["ShowImages"]);

            // Only the first result set after trimming and the two display switches feed the
            // conversion.
            var converted = ConvertItemList( results, showCode, showImages );

            return new ArticleListResponse( hasMore, converted );
        }

        /// <summary>
        /// One stored query returns the unit data, and a flag in its first row decides whether the
        /// rows are converted with price and discount settings or returned untouched.
        /// </summary>
        public override async Task<IGetUnitConverterResponse> GetUnitConverter( byte languageId, int customerId, int contactId, byte cartId, int articleId, short unitNo, List<Feature> features, int? warehouseId,
            decimal? quantity = null )
        {
            var configuration = await GetConfiguration();

            // The customer group comes from the current identity, so prices follow the signed-in
            // caller rather than the customerId alone.
            var results = await Manager.Connection.GetUnitConverter( customerId, contactId, cartId, articleId, unitNo, features, warehouseId, customerGroupId: IdentityService.GetIdentity().CustomerGroupId, quantity: quantity );

            // Check if item exists
            if ( !(bool)results.Set1[ 0 ][ "ItemExistsInCurrentPriceList" ] )
            {
                // Rows for an article outside the current price list are returned as the database
                // gave them; only articles in it are converted, as in GetPricesAsync.
                return new Infrastructure.Article.GettingUnitConverter.Concrete.GetUnitConverterResponse( results.Set1, results.Set1[ 0 ][ "ItemExistsInCurrentPriceList" ] );
            }

            bool calculateDiscount = Convert.ToBoolean( configuration[ "CalculateDiscount" ] );
            var showState = Convert.ToBoolean( configuration[ "ShowState" ] );

            // Images are always on here, and only the converted first set is kept; the price-list
            // flag is still read from the unconverted results.
            var set1 = ConvertItems( (Results<object, object, object, object>)results, languageId, customerId, articleId, unitNo, true, showState, showImages: true, calculateDiscount: calculateDiscount, configuration: configuration ).Set1;

            return new Infrastructure.Article.GettingUnitConverter.Concrete.GetUnitConverterResponse( set1, results.Set1[ 0 ][ "ItemExistsInCurrentPriceList" ] );
        }
    }
}
