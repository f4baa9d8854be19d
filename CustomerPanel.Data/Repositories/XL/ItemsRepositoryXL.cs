/*
 * Fetches one page of articles for a customer. An optional search phrase is first resolved to
 * matching ids through a Lucene search, and display, pricing and stock settings are read from
 * configuration. Then one of two database queries runs, chosen by whether any ids were found. The
 * result's third set carries an access flag, and an extra row in the first set signals a further
 * page before the rows are converted into the response.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using CustomerPanel.Data.Infrastructure.Article.GettingList.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingList.Concrete;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.IndexServiceInterface;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Transactions;
using IConfigurationProvider = CustomerPanel.Data.Infrastructure.Configuration.Abstract.IConfigurationProvider;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        public ItemsRepositoryXL(ISqlConnectionManager manager, IConfigurationProvider configurationProvider, IGetAttachmentHashGenerator getAttachmentHashGenerator) : base(manager, configurationProvider, getAttachmentHashGenerator) { }

        public override async Task<IGetArticleListResponse> GetArticleList(byte languageId, int customerId, int contactId, byte cartId, int groupId, string filter, int warehouseId, bool onlyAvailable, bool filterInGroup, List<Feature> features, List<Feature> attributes, int skip, int? take)
        {
            // A null phrase becomes empty, so the whitespace check and the conversion below always
            // receive a string.
            if (filter == null) filter = string.Empty;
            // Only for Czech and Slovak is the phrase passed through ConvertUnicodeToAnsi; other
            // languages search with the phrase as typed.
            if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak) filter = AnsiToUnicode.ConvertUnicodeToAnsi(filter);

            // The list stays empty when the phrase is blank, and an empty list later selects the
            // unfiltered query.
            List<ResultIds> ids = new List<ResultIds>();
            if (!string.IsNullOrWhiteSpace(filter))
            {
                int countArticle;
                bool isFiltered;

                // isFiltered reports whether the search actually applied a filter, which separates
                // "searched, no hits" from "no search".
                ids = FilterHelper.SearchLucene(filter, Category.Products, out countArticle, out isFiltered);

                // The phrase was searched and found nothing, so an empty first page is returned
                // without querying the database.
                if (isFiltered && ids.Count == 0) return new GetArticleListResponse(false, new EmptyResult());
            }

            var config = await GetConfiguration();
            // Each nullable setting stays null when its key holds null and is otherwise converted,
            // so a malformed value throws here.
            bool? calculateDiscount = config["CalculateDiscount"] == null ? (bool?)null : Convert.ToBoolean(config["CalculateDiscount"]);
            int? defaultTwrGroup = config["DefaultTwrGroup"] == null ? (int?)null : Convert.ToInt32(config["DefaultTwrGroup"]);
            string companyUnitPath = config["CompanyUnitPath"] == null ? null : config["CompanyUnitPath"].ToString();
            int? companyUnitId = config["CompanyUnitId"] == null ? (int?)null : Convert.ToInt32(config["CompanyUnitId"]);
            bool? stockFunction = config["StockFunctionXl"] == null ? (bool?)null : Convert.ToBoolean(config["StockFunctionXl"]);
            bool? stockFromWarehouse = config["StockFromWarehouse"] == null ? (bool?)null : Convert.ToBoolean(config["StockFromWarehouse"]);
            int? pageSize = config["PageSize"] == null ? (int?)null : Convert.ToInt32(config["PageSize"]);

            // These settings go through Convert without a null check, so a null value yields false
            // or 0 rather than null.
            bool isReverseCharge = Convert.ToBoolean(config["IsReverseCharge"]);
            decimal? reverseChargeVatValue = config["ReverseChargeVatValue"] == null ? (decimal?)null : Convert.ToDecimal(config["ReverseChargeVatValue"]);
            int warehouseIdXl = Convert.ToInt32(config["WarehouseId"]);
            string warehouseName = config["WarehouseName"] == null ? null : config["WarehouseName"].ToString();
            int QuantityPriceValue = Convert.ToInt32(config["QuantityPriceValue"]);
            bool? showCode = config["ShowCode"] == null ? (bool?)null : Convert.ToBoolean(config["ShowCode"]);
            bool? showState = config["ShowState"] == null ? (bool?)null : Convert.ToBoolean(config["ShowState"]);
            bool? showImages = config["ShowImages"] == null ? (bool?)null : Convert.ToBoolean(config["ShowImages"]);

            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            // With no ids the plain list query runs; with ids the filtered query runs with the
            // same arguments.
            var items = ids.Count == 0 ?
                await Manager.Connection.GetArticleList(ids, customerId, contactId, cartId, groupId, warehouseId, onlyAvailable, filterInGroup, features, attributes, skip, take, erpLanguageId, calculateDiscount, null, defaultTwrGroup, companyUnitPath, companyUnitId, stockFunction, showImages, stockFromWarehouse, pageSize, isReverseCharge, reverseChargeVatValue, warehouseIdXl, warehouseName, QuantityPriceValue, 600) :
                await Manager.Connection.GetFilteredArticleList(ids, customerId, contactId, cartId, groupId, warehouseId, onlyAvailable, filterInGroup, features, attributes, skip, take, erpLanguageId, calculateDiscount, null, defaultTwrGroup, companyUnitPath, companyUnitId, stockFunction, showImages, stockFromWarehouse, pageSize, isReverseCharge, reverseChargeVatValue, warehouseIdXl, warehouseName, QuantityPriceValue, 600);
            // The first row of the third result set holds the haveAccess flag, and false yields a
            // no-access response instead of items.
            if (Convert.ToBoolean(items.Set3[0]["haveAccess"]) == false) return new GetArticleListNoAccessResponse();

            int numberOfItems = items.Set1.Count;
            // The query can return one row beyond take to signal more data. With take 20 and 21
            // rows, hasMore is true and the 21st row is dropped. With take null, the comparison is
            // false and every row is kept.
            bool hasMore = numberOfItems > take;
            if (hasMore) items.Set1.RemoveAt(numberOfItems - 1);

            // This runs before the conversion, which reads Value on showCode, showImages and
            // calculateDiscount.
            await LogMessageThrowExceptionIfRequired(calculateDiscount, showImages, showCode, showState);
            // The query result is cast to the four-set object form that ConvertItems accepts,
            // along with the language for localized output.
            var result = ConvertItems((Results<object, object, object, object>)items, languageId, showCode.Value, showImages.Value, calculateDiscount.Value);

            return new GetArticleListResponse(hasMore, result);
        }
    }
}
