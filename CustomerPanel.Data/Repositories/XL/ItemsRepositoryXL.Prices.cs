/*
 * Builds the price and stock response for one article from the XL data source. GetPricesAsync
 * reads optional settings from the configuration and fetches stock, currency and unit data. If the
 * article is missing from the current price list, it returns at once. Otherwise it checks discount
 * permission and calls CalculateArticleDiscount. It then edits the first row of Set1 in place,
 * adding formatted prices, converting or removing stock and unit fields, and re-encoding unit
 * names for Czech and Slovak, before wrapping that row in the response.
 */
namespace CustomerPanel.Data.Repositories.XL
{
    using CustomerPanel.Data.Helpers;
    using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Abstract;
    using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Concrete;
    using CustomerPanel.Data.Infrastructure.DiscountPermission.Abstract;
    using CustomerPanel.Data.Infrastructure.DiscountPermission.Concrete;
    using CustomerPanel.Data.Infrastructure.Languages.Concrete;
    using CustomerPanel.Data.Infrastructure.Languages.Const;
    using CustomerPanel.Data.Model;
    using CustomerPanel.Data.Repositories.Base;
    using Insight.Database;
    using System;
    using System.Collections.Generic;
    using System.Collections;
    using System.Data.Common;
    using System.Data.SqlClient;
    using System.Threading.Tasks;
    using System.Globalization;
    using System.Security.Cryptography;


    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        /// <summary>
        /// Every read and write below targets Set1[0], so the stock query must return at least one
        /// row; the caller's warehouseId, not the configured WarehouseId, is the one passed to the
        /// discount calculation.
        /// </summary>
        public override async Task<IGetArticlePriceAndStockLevelResponse> GetPricesAsync(int customerId, int contactId, int articleId, double quantity, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, int withoutKgo, int warehouseId, int reverseCharge, byte vatDirection, int precision, int quantityPriceValue, int priceCalculatedDiscount, List<Model.Feature> features, byte languageId)
        {

            var configuration = await GetConfiguration();

            // A missing configuration key becomes null rather than false or zero, so "unset" stays
            // distinct from an explicit value when passed on.
            var calculateDiscount = configuration["CalculateDiscount"] == null ? (bool?)null : Convert.ToBoolean(configuration["CalculateDiscount"]);
            var companyUnitId = configuration["CompanyUnitId"] == null ? (int?)null : Convert.ToInt32(configuration["CompanyUnitId"]);
            var stockFunctionXl = configuration["StockFunctionXl"] == null ? (bool?)null : Convert.ToBoolean(configuration["StockFunctionXl"]);
            var stockFromWarehouse = configuration["StockFromWarehouse"] == null ? (bool?)null : Convert.ToBoolean(configuration["StockFromWarehouse"]);
            var warehouseIdConfig = configuration["WarehouseId"] == null ? (int?)null : Convert.ToInt32(configuration["WarehouseId"]);

            // Maps the portal language to the ERP's language id, which the stock query receives as
            // erpLanguageId.
            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);
            var stockLevelAndCurrency = await Manager.Connection.GetStockLevelAndCurrency(
                                            customerId,
                                            contactId,
                                            articleId,
                                            companyUnitId,
                                            warehouseId,
                                            stockFunctionXl,
                                            features,
                                            stockFromWarehouse,
                                            warehouseIdConfig,
                                            erpLanguageId);

            // On this early return no discount check runs and no price fields are added, so the
            // response carries the raw stock row together with the price-list flag.
            if (!Convert.ToBoolean(stockLevelAndCurrency.Set1[0]["ItemExistsInCurrentPriceList"]))
                return new GetArticlePriceAndStockLevelResponse(stockLevelAndCurrency, stockLevelAndCurrency.Set1[0]["ItemExistsInCurrentPriceList"]);

            var discountResult = await Manager.Connection.CheckDiscountPermission(
                customerId,
                contactId,
                articleId
            );
            // Pairs the database permission result with the CalculateDiscount setting; its Value
            // later decides whether base prices are added and is copied into the row as
            // DiscountPermission.
            var discountPermission = (IDiscountPermission)new DiscountPermission(discountResult, calculateDiscount);
            var showState = configuration["ShowState"] == null ? (bool?)null : Convert.ToBoolean(configuration["ShowState"]);

            // The third argument is the unit conversion factor Numerator / Denominator from the
            // stock row, for example 1 / 12 = 0.0833; the three default(int) arguments pass zero.
            var discount = CalculateArticleDiscount(
                    customerId,
                    articleId,
                    Convert.ToDouble(stockLevelAndCurrency.Set1[0]["Numerator"]) / Convert.ToDouble(stockLevelAndCurrency.Set1[0]["Denominator"]),
                    stockLevelAndCurrency.Set1[0]["Currency"].ToString(),
                    Convert.ToInt16(stockLevelAndCurrency.Set1[0]["BasePriceNo"]),
                    deliveryMethodId,
                    paymentFormId,
                    paymentDate,
                    vatExport,
                    Convert.ToDouble(stockLevelAndCurrency.Set1[0]["PurchasePrice"]),
                    companyUnitPath,
                    withoutKgo,
                    warehouseId,
                    reverseCharge,
                    vatDirection,
                    precision,
                    quantityPriceValue,
                    priceCalculatedDiscount,
                    default(int),
                    default(int),
                    default(int),
                    discountPermission);

            // Precision 1 gives two decimals and any other value four; the "n" format groups
            // thousands by the current culture, for example 1234.5 becomes "1,234.50" under en-US.
            var decimalFormat = discount.Precision == 1 ? "{0:n2}" : "{0:n4}";
            var netPrice = String.Format(decimalFormat, discount.NetPrice);
            var grossPrice = String.Format(decimalFormat, discount.GrossPrice);


            // Base prices are only exposed when discount permission is granted; Add would throw if
            // the row already held these keys.
            if (discountPermission.Value)
            {
                var baseDecimalFormat = discount.Precision == 1 ? "{0:n2}" : "{0:n4}";
                var baseNetPrice = String.Format(baseDecimalFormat, discount.BaseNetPrice);
                var baseGrossPrice = String.Format(baseDecimalFormat, discount.BaseGrossPrice);

                ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Add("BaseNetPrice", baseNetPrice);
                ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Add("BaseGrossPrice", baseGrossPrice);
            }
            // Only an explicit true keeps stock visible; false or an unset ShowState removes
            // StockLevel and Type from the row.
            if (showState == true)
            {
                // The '.' is swapped for the current culture's decimal separator before parsing,
                // so "12.5" still reads as twelve and a half under a comma culture.
                double stockLevel = Convert.ToDouble(stockLevelAndCurrency.Set1[0]["StockLevel"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                // Rescales stock by Denominator / Numerator and stores it as a string. For
                // example, stock 25, Denominator 1 and Numerator 10 give 2.5, which becomes "2"
                // when IsUnitTotal is true (floored) and "2.5000" otherwise.
                stockLevelAndCurrency.Set1[0]["StockLevel"] = Convert.ToBoolean(stockLevelAndCurrency.Set1[0]["IsUnitTotal"]) ? String.Format("{0}", Math.Floor(Convert.ToDecimal((stockLevel * Convert.ToDouble(stockLevelAndCurrency.Set1[0]["Denominator"])) / Convert.ToDouble(stockLevelAndCurrency.Set1[0]["Numerator"])))) : String.Format("{0:n4}", (stockLevel * Convert.ToDouble(stockLevelAndCurrency.Set1[0]["Denominator"])) / Convert.ToDouble(stockLevelAndCurrency.Set1[0]["Numerator"]));
            }
            else
            {
                ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Remove("StockLevel");
                ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Remove("Type");
            }

            // This removal must follow the stock rescaling and the discount call, because both
            // read Numerator and Denominator first; a zero DefaultUnitNo drops the auxiliary unit
            // and its conversion factor.
            var defaultUnitNo = Convert.ToInt16(stockLevelAndCurrency.Set1[0]["DefaultUnitNo"]);
            if (defaultUnitNo == 0)
            {
                ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Remove("AuxiliaryUnit");
                ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Remove("Denominator");
                ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Remove("Numerator");
            }
            // Unit names for these two languages pass through AnsiToUnicode; the auxiliary unit is
            // converted only when DefaultUnitNo is positive, since a zero value has already
            // removed it.
            if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
            {
                stockLevelAndCurrency.Set1[0]["BasicUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(stockLevelAndCurrency.Set1[0]["BasicUnit"].ToString());
                if (defaultUnitNo > 0)
                {
                    stockLevelAndCurrency.Set1[0]["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(stockLevelAndCurrency.Set1[0]["AuxiliaryUnit"].ToString());
                }
            }
            ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Add("NetPrice", netPrice);
            ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Add("GrossPrice", grossPrice);
            ((IDictionary<string, object>)stockLevelAndCurrency.Set1[0]).Add("DiscountPermission", discountPermission.Value);

            // Prices and DiscountPermission were added after all the removals, so they are present
            // whatever ShowState and DefaultUnitNo were.
            return new GetArticlePriceAndStockLevelResponse(stockLevelAndCurrency, stockLevelAndCurrency.Set1[0]["ItemExistsInCurrentPriceList"]);

        }
    }
}
