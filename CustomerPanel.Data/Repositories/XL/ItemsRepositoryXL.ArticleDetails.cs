/*
 * Builds the article details response for one customer and article. It reads optional settings
 * from the shared configuration, then passes them with the caller's arguments into a single query
 * on Manager.Connection that returns twelve result sets. Access and price-list flags from those
 * sets decide whether the raw results come back at once. Otherwise the manufacturer URL in the
 * first set is given a scheme, and ConvertItemDetails shapes the full response.
 */
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingDetails.Concrete;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Abstract;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        /// <summary>
        /// The returned response carries the three access flags in every case. The converted item
        /// details are built only when all three flags are true.
        /// </summary>
        public override async Task<IGetArticleDetailsResponse> GetArticleDetails(byte languageId, int articleId, int customerId, int contactId, byte cartId, short unitNo, int? warehouseId, List<Feature> features)
        {
            // Maps the application language to the ERP language id, which is sent to the query
            // alongside the original languageId.
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);
            var configuration = await GetConfiguration();
            // Settings read in this nullable pattern become null when the entry is null, so the
            // query receives null rather than a default value.
            var calculateDiscount = configuration["CalculateDiscount"] == null ? default(bool?) : Convert.ToBoolean(configuration["CalculateDiscount"]);
            var defaultTwrGroup = configuration["DefaultTwrGroup"] == null ? default(int?) : Convert.ToInt32(configuration["DefaultTwrGroup"]);
            var companyUnitId = configuration["CompanyUnitId"] == null ? default(int?) : Convert.ToInt32(configuration["CompanyUnitId"]);
            var stockFunctionXl = configuration["StockFunctionXl"] == null ? default(bool?) : Convert.ToBoolean(configuration["StockFunctionXl"]);
            var stockFromWarehouse = configuration["StockFromWarehouse"] == null ? default(bool?) : Convert.ToBoolean(configuration["StockFromWarehouse"]);
            if(configuration["PageSize"] != null) Convert.ToInt32(configuration["PageSize"]);
            // These settings skip the null check, so a null entry becomes false or 0 through
            // Convert, for example defaultWarehouseId 0.
            var isReverseCharge = Convert.ToBoolean(configuration["IsReverseCharge"]);
            var reverseChargeVatValue = configuration["ReverseChargeVatValue"] == null ? default(decimal?) : Convert.ToDecimal(configuration["ReverseChargeVatValue"]);
            var defaultWarehouseId = Convert.ToInt32(configuration["WarehouseId"]);
            var warehouseName = configuration["WarehouseName"]?.ToString();
            var quantityPriceValue = Convert.ToInt32(configuration["QuantityPriceValue"]);
            var showCode = configuration["ShowCode"] == null ? default(bool?) : Convert.ToBoolean(configuration["ShowCode"]);
            var showState = configuration["ShowState"] == null ? default(bool?) : Convert.ToBoolean(configuration["ShowState"]);
            var showImages = configuration["ShowImages"] == null ? default(bool?) : Convert.ToBoolean(configuration["ShowImages"]);
            var priceMode = configuration["PriceMode"] == null ? default(int?) : Convert.ToInt32(configuration["PriceMode"]);

            // The result sets are positional. Set9 holds haveAccess, Set10 holds accessibility and
            // price-list membership, Set11 holds the discount permission, and Set1 holds the
            // article row with manufacturer data.
            Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic> items = await Manager.Connection.GetArticleDetails(
                languageId,
                articleId,
                customerId,
                contactId,
                cartId,
                unitNo,
                warehouseId,
                features,
                erpLanguageId,
                null,
                calculateDiscount,
                null,
                defaultTwrGroup,
                stockFromWarehouse,
                null,
                companyUnitId,
                stockFunctionXl,
                showImages,
                priceMode,
                isReverseCharge,
                reverseChargeVatValue,
                defaultWarehouseId,
                warehouseName,
                quantityPriceValue,
                600);
            
            // These reads index row 0 directly, so they depend on Set9 and Set10 each returning at
            // least one row.
            bool haveAccess = Convert.ToBoolean(items.Set9[0]["haveAccess"]);
            bool isAccessible = Convert.ToBoolean(items.Set10[0]["IsAccessible"]);
            bool itemExistsInCurrentPriceList = Convert.ToBoolean(items.Set10[0]["ItemExistsInCurrentPriceList"]);
            if (!haveAccess || !isAccessible || !itemExistsInCurrentPriceList)
            {
                // When any flag is false, the raw result sets are returned unconverted. The URL
                // rewrite and the discount permission steps are then skipped.
                return new GetArticleDetailsResponse(items, haveAccess, isAccessible, itemExistsInCurrentPriceList);
            }

            // The URL is only touched for an article whose manufacturer value differs from the
            // empty string, and only when the URL itself is non-empty.
            if (items.Set1[0]["Manufacturer"] != String.Empty)
            {
                var manufacturerUrl = items.Set1[0]["ManufacturerUrl"].ToString();
                if (manufacturerUrl != String.Empty)
                {
                    items.Set1[0]["ManufacturerUrl"] = !manufacturerUrl.StartsWith("http", true, System.Globalization.CultureInfo.CurrentCulture)
                        ? String.Format("http://{0}", manufacturerUrl)
                        : manufacturerUrl;
                }
            }

            // This call is awaited before showCode, showState, showImages and calculateDiscount
            // are read with .Value in the conversion below.
            await LogMessageThrowExceptionIfRequired(calculateDiscount, showImages, showCode, showState);

            // Wraps the first row's DiscountPermission column from Set11 in a DiscountPermission
            // object.
            IDiscountPermission discountPermission = new DiscountPermission(items.Set11[0]["DiscountPermission"]);

            // The conversion receives the full result sets, the configuration and the attachment
            // hash generator. articleId and unitNo are wrapped as nullable values.
            return new GetArticleDetailsResponse(
                ConvertItemDetails(
                    items, 
                    languageId, 
                    customerId, 
                    new int?(articleId), 
                    new short?(unitNo), 
                    showCode.Value, 
                    showState.Value, 
                    showImages.Value, 
                    calculateDiscount.Value, 
                    1, 
                    configuration, 
                    _getAttachmentHashGenerator),
                haveAccess, 
                isAccessible, 
                itemExistsInCurrentPriceList);
        }
    }
}
