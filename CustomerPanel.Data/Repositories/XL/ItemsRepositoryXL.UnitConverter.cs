/*
 * Builds the unit-conversion view of one article for the XL variant of the items repository. It
 * first reads pricing, stock, warehouse and display settings from the configuration, then passes
 * them with the caller's arguments to one database call that returns several result sets. If the
 * fourth set says the article is not in the current price list, the raw first set is returned
 * unconverted. Otherwise the first set is converted to display items, using the discount
 * permission from the third set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Abstract;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Concrete;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        public override async Task<IGetUnitConverterResponse> GetUnitConverter(byte languageId, int customerId, int contactId, byte cartId, int articleId, short unitNo, List<Feature> features, int? warehouseId, decimal? quantity = null)
        {
            // The caller's application language id is mapped to the ERP's language id, which the
            // database call needs.
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            var configuration = await GetConfiguration();

            // Optional settings become null when the key holds null, so the database call can tell
            // "not set" apart from false or zero.
            var calculateDiscount = configuration["CalculateDiscount"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["CalculateDiscount"]);
            var companyUnitPath = configuration["CompanyUnitPath"]?.ToString();
            var companyUnitId = configuration["CompanyUnitId"] == null ? (int?)null : System.Convert.ToInt32(configuration["CompanyUnitId"]);
            var stockFunctionXl = configuration["StockFunctionXl"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["StockFunctionXl"]);
            var stockFromWarehouse = configuration["StockFromWarehouse"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["StockFromWarehouse"]);
            // These settings use no null check, so a null value becomes false or 0, since Convert
            // maps null to the type's default.
            var isReverseCharge = System.Convert.ToBoolean(configuration["IsReverseCharge"]);
            var warehouseIdOfSettings = System.Convert.ToInt32(configuration["WarehouseId"]);
            var warehouseName = configuration["WarehouseName"]?.ToString();
            var quantityPriceValue = System.Convert.ToInt32(configuration["QuantityPriceValue"]);
            var showState = configuration["ShowState"] == null ? (bool?)null : System.Convert.ToBoolean(configuration["ShowState"]);

            // The customer group is always passed as null here, and the command timeout is raised
            // to 600 seconds.
            var response = await Manager.Connection.GetUnitConverter(
                customerId: customerId,
                contactId: contactId,
                cartId: cartId,
                articleId: articleId,
                unitNo: unitNo,
                features: features,
                warehouseId: warehouseId,
                calculateDiscount: calculateDiscount,
                customerGroupId: null,
                quantity: quantity,
                erpLanguageId: erpLanguageId,
                companyUnitPath: companyUnitPath,
                companyUnitId: companyUnitId,
                stockFunctionXl: stockFunctionXl,
                stockFromWarehouse: stockFromWarehouse,
                isReverseCharge: isReverseCharge,
                defaultWarehouseId: warehouseIdOfSettings,
                warehouseName: warehouseName,
                quantityPriceValue: quantityPriceValue,
                commandTimeout: 600
            );
            // Only the first row of the fourth result set is read, so that set must hold at least
            // one row.
            if (!System.Convert.ToBoolean(response.Set4[0]["ItemExistsInCurrentPriceList"]))
            {
                return new GetUnitConverterResponse(response.Set1,
                    System.Convert.ToBoolean(response.Set4[0]["ItemExistsInCurrentPriceList"]));
            }

            // Runs only for articles that are in the current price list, because the early return
            // skips it.
            await LogMessageThrowExceptionIfRequired(calculateDiscount, false, false, showState);

            // The permission flag comes from the first row of the third result set.
            var discountPermission = new DiscountPermission((bool)response.Set3[0]["DiscountPermission"]);

            // Images and codes are always requested here.
            var results = ConvertItems((Results<object, object, object, object>)response, languageId, customerId, articleId, unitNo, showImages: true, showState: showState.Value, showCode: true, calculateDiscount: calculateDiscount.Value, configuration: configuration, discountPermission: discountPermission);

            return new GetUnitConverterResponse(results.Set1, System.Convert.ToBoolean(response.Set4[0]["ItemExistsInCurrentPriceList"]));
        }
    }
}
