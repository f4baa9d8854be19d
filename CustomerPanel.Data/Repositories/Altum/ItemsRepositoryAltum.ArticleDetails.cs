/*
 * Loads one article's details for the current customer through a single query that returns twelve
 * result sets, then shapes them for display. Configuration flags control discount calculation and
 * which fields are shown. If the result is empty or the item is not in the current price list, the
 * raw sets come back with all three response flags false. Otherwise the manufacturer link gets a
 * scheme, ConvertItemDetails transforms the sets, and three flags read from its output build the
 * response.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        public override async Task<IGetArticleDetailsResponse> GetArticleDetails(byte languageId, int articleId, int customerId, int contactId, byte cartId, short unitNo,
            int? warehouseId, List<Feature> features)
        {
            var configuration = await GetConfiguration();
            var calculateDiscount = Convert.ToBoolean(configuration["CalculateDiscount"]);
            // Passes both the ERP id mapped from the requested language and the default language's
            // ERP id, plus the customer group of the current identity; the command timeout is 600
            // seconds.
            Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic> productDetails = await Manager.Connection.GetArticleDetails(languageId, articleId, customerId, contactId, cartId, unitNo, warehouseId, features,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage) languageId), ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), customerGroupId: IdentityService.GetIdentity().CustomerGroupId, commandTimeout: 600);
            // The emptiness check comes first, so the short-circuit skips reading Set1[0] whenever
            // it reports empty.
            if (ProductDetailsAreEmpty(productDetails) || !Convert.ToBoolean(productDetails.Set1[0]["ItemExistsInCurrentPriceList"]))
            {
                return new GetArticleDetailsResponse(productDetails, false, false, false);
            }
            var showCode = Convert.ToBoolean(configuration["ShowCode"]);
            var showState = Convert.ToBoolean(configuration["ShowState"]);
            var showImages = Convert.ToBoolean(configuration["ShowImages"]);
            // add http in front of manufacturer url
            if (productDetails.Set1[0]["Manufacturer"] != string.Empty)
            {
                var manufacturerUrl = productDetails.Set1[0]["ManufacturerUrl"].ToString();
                if (manufacturerUrl != string.Empty)
                    productDetails.Set1[0]["ManufacturerUrl"] = !manufacturerUrl.StartsWith(@"http", true, System.Globalization.CultureInfo.CurrentCulture)
                        ? string.Format("http://{0}", manufacturerUrl)
                        : manufacturerUrl;
            }
            var productData = ConvertItemDetails(productDetails, languageId, customerId, articleId, unitNo, showCode, showState, showImages, calculateDiscount, 1, configuration, _getAttachmentHashGenerator);
            // Each flag comes from the first row of its converted result set, so these reads
            // expect Set9, Set10 and Set1 to hold at least one row.
            bool itemImageHashgeneratingIsEnabled = Convert.ToBoolean(productData.Set9[0]["haveAccess"]);
            bool isArticleAvailable = Convert.ToBoolean(productData.Set10[0]["IsAccessible"]);
            bool isActiveArticle = Convert.ToBoolean(productData.Set1[0]["ItemExistsInCurrentPriceList"]);

            return new GetArticleDetailsResponse(productData, itemImageHashgeneratingIsEnabled, isArticleAvailable, isActiveArticle);
        }   
    }
}
