/*
 * Serves the cart operations for the Altum back end by forwarding each call to a database
 * procedure on Manager.Connection, and every one of those calls passes the caller's customer group
 * from IdentityService. Both item-adding overloads first initialize AltumApi with the company unit
 * id of that group when it reports it is not initialized. GetCartDetails and RemoveCartItem can
 * narrow lines by a Lucene product search and call their procedures with a 600-second timeout.
 * They then pass the result to PrepareCartToShow, which trims the look-ahead row and formats
 * values in place using settings from GetConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
        #region Constructor
        /// <summary>
        /// Keeps no state of its own; the connection manager, configuration provider and discount
        /// repository all go to CartRepositoryBase.
        /// </summary>
        public CartRepositoryAltum(ISqlConnectionManager manager,
                                        IConfigurationProvider configurationProvider,
                                        IDiscountRepository discountRepository) : base(manager, configurationProvider, discountRepository)
        {
        }
        #endregion

        #region Public Methods
        public override async Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int? fromQuote = null)
        {
            // Passes zero for the two values between warehouseId and fromQuote.
            return await Manager.Connection.AddCartHeader(customerId, contactId, cartId, warehouseId, 0, 0, fromQuote, IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<Results<object>> AddCartHeader(int customerId, int contactId, byte cartId, int? warehouseId, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, string companyUnitPath, byte vatDirection)
        {
            // Calls the same procedure as the shorter overload, with zeros in the same two places
            // and fromQuote null.
            return await Manager.Connection.AddCartHeader(customerId, contactId, cartId, warehouseId, 0, 0, null, IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<int> AddCartItems(byte languageId, int headerId, int? itemId, int customerId, int articleId, decimal quantity, short basePriceNo, decimal? finalPrice, string vatDirection, byte vatExport, string currency, decimal discount, decimal discountPromotion, decimal discountCorrection, int promotions, decimal? kgoValue, List<Feature> features, int? fromQuote, short unitDefault, string description)
        {
            // AltumApi is set up on demand before any line is written, using the company unit id
            // looked up for the caller's customer group.
            if (!AltumApi.IsInitialized)
            {
                AltumApi.InitializeAltumApi(await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId));
            }

            // The language id goes in twice: as given, and mapped to the ERP language id through
            // ActiveLanguagesHolder after a cast to ApplicationLanguage.
            return await Manager.Connection.AddCartItems(languageId, headerId, itemId, customerId, articleId, quantity, basePriceNo, finalPrice, vatDirection, vatExport, currency, discount, discountPromotion, discountCorrection, promotions, kgoValue, features, fromQuote, unitDefault, description, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<int> AddCartItems(byte languageId, int headerId, int customerId, int articleId, decimal quantity, short basePriceNo, string vatDirection, byte vatExport, string currency, List<Feature> features, int? fromQuote, short unitDefault, int deliveryMethodId, short paymentFormId, int paymentDate, double purchaseCost, string companyUnitPath, int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirectionDiscount, int precision, int quantityPriceValue, int priceCalculatedDiscount, int calculateFromAccountantValues, int revenue, int discountRevenue)
        {
            if (!AltumApi.IsInitialized)
            {
                AltumApi.InitializeAltumApi(await Manager.Connection.GetCompanyUnitId(IdentityService.GetIdentity().CustomerGroupId));
            }

            // Forwards with no item id, no final price, zero for all discounts and promotions, no
            // KGO value and an empty description.
            return await Manager.Connection.AddCartItems(languageId, headerId, null, customerId, articleId, quantity, basePriceNo, null, vatDirection, vatExport, currency, 0, 0, 0, 0, null, features, fromQuote, unitDefault, string.Empty, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), IdentityService.GetIdentity().CustomerGroupId);
        }

        public override async Task<IEnumerable<object>> GetCartsSummary(int customerId, int contactId)
        {
            // Only the first result set of the summary procedure is returned; the null first
            // argument and the two false flags are fixed here.
            return (await Manager.Connection.GetCartSummary(null, customerId, contactId, false, false, IdentityService.GetIdentity().CustomerGroupId)).Set1;
        }

        public override async Task<bool> RemoveCart(int customerId, int contactId, byte cartId)
        {
            // The boolean comes straight from the procedure.
            return await Manager.Connection.RemoveCart(customerId, contactId, cartId, IdentityService.GetIdentity().CustomerGroupId);
        }

        /// <summary>
        /// One page of cart lines, as in the XL variant, scoped by the caller's customer group.
        /// Returns { Set1, HasMore }.
        /// </summary>
        public override async Task<object> GetCartDetails(byte languageId, int customerId, int contactId, string filter, byte cartId, byte selectedDocument, bool onlyItems, int skip, int take)
        {
            // An empty id list is passed when there is no filter.
            var ids = new List<ResultIds>();

            if (!string.IsNullOrWhiteSpace(filter))
            {
                // isFiltered tells whether the search restricted the products; only then does an
                // empty hit list mean no line should match.
                ids = FilterHelper.SearchLucene(filter, Category.Products, out int totalHits, out bool isFiltered);

                // A search that finds nothing looks for id -1, so no line matches.
                if (isFiltered && ids.Count == 0)
                    ids.Add(new ResultIds(-1, -1));
            }

            // Read before the query because the CalculateDiscount flag is an argument and the same
            // settings drive the formatting afterwards.
            var configuration = await GetConfiguration();

            // selectedDocument 0 picks the sales order type, and any other value, such as 2, picks
            // the inquiry type.
            var items = await Manager.Connection.GetCartDetails(ids, languageId, customerId, contactId, selectedDocument == 0 ? Dictionary.SalesOrderType : Dictionary.InquiryType, cartId, onlyItems, skip, take,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), Convert.ToBoolean(configuration["CalculateDiscount"]), IdentityService.GetIdentity().CustomerGroupId, commandTimeout: 600);

            // PrepareCartToShow changes items in place before they are returned, so Set1 already
            // lacks the look-ahead row.
            return new { Set1 = items, HasMore = PrepareCartToShow(items, languageId, take, configuration) };
        }

        /// <summary>
        /// Removes one cart line and returns the page of remaining lines as { result,
        /// ResultMoreThan99 }, as in the XL variant. A search that is flagged and finds nothing
        /// returns an empty result and removes nothing.
        /// </summary>
        public override async Task<object> RemoveCartItem(byte languageId, int customerId, int contactId, string filter, byte cartId, int itemId, int skip, int take)
        {
            var ids = new List<ResultIds>();

            if (!string.IsNullOrWhiteSpace(filter))
            {
                ids = FilterHelper.SearchLucene(filter, Category.Products, out int totalHits, out bool isFiltered);

                if (isFiltered && ids.Count == 0)
                    return new { result = new EmptyResult(), ResultMoreThan99 = false };
            }

            var configuration = await GetConfiguration();

            // The argument order differs from GetCartDetails: here the customer group comes before
            // the CalculateDiscount flag.
            var items = await Manager.Connection.RemoveCartItem(ids, languageId, customerId, contactId, cartId, itemId, skip, take,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), IdentityService.GetIdentity().CustomerGroupId, Convert.ToBoolean(configuration["CalculateDiscount"]), commandTimeout: 600);

            // ResultMoreThan99 carries the same look-ahead result as HasMore in GetCartDetails.
            return new { result = items, ResultMoreThan99 = PrepareCartToShow(items, languageId, take, configuration) };
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Drops the look-ahead row (the query returns up to take + 1 lines), adds ApplicationId to
        /// the first row of Set2 and formats lines and cart amounts for display by the Precision,
        /// ShowCode, ShowState and ShowImages settings. Returns whether another page exists.
        /// </summary>
        private static bool PrepareCartToShow(Results<Cart, CartItemDiscount, CartItemPrice, CartItemValue, CartDetails, Unit> items, byte languageId, int take, IReadOnlyDictionary<string, object> configuration)
        {
            // Each of these four keys must be present; the dictionary indexer throws
            // KeyNotFoundException for a missing one.
            var precision = Convert.ToInt32(configuration["Precision"]);
            var showCode = Convert.ToBoolean(configuration["ShowCode"]);
            var showState = Convert.ToBoolean(configuration["ShowState"]);
            var showImages = Convert.ToBoolean(configuration["ShowImages"]);
            // A precision setting of 1 shows prices and amounts with two decimals, any other four.
            var priceFormat = precision == 1 ? "{0:n2}" : "{0:n4}";

            var count = items.Set1.Count;
            // With take 20, a 21st row makes hasMore true and is dropped, leaving 20; 20 rows or
            // fewer leave hasMore false.
            var hasMore = count > take;
            if (hasMore)
                items.Set1.RemoveAt(count - 1);

            // A placeholder row guarantees there is somewhere to attach ApplicationId when the
            // cart has no discount rows.
            if (items.Set2.Count == 0)
                items.Set2.Add(new CartItemDiscount());
            // Convert.ToByte yields 0 for a missing setting and throws for a value above 255.
            items.Set2[0].Add("ApplicationId", Convert.ToByte(System.Configuration.ConfigurationManager.AppSettings["ApplicationId"]));

            foreach (var item in items.Set1)
            {
                // Hidden fields are removed so the caller never receives them.
                if (!showCode)
                    item.Remove("Code");
                if (!showImages)
                    item.Remove("ImageId");

                // Values become culture-formatted strings with group separators, so 1234.5 with
                // two decimals shows as "1,234.50" in an English culture.
                item["SubtotalPrice"] = string.Format(priceFormat, item["SubtotalPrice"]);
                item["TotalPrice"] = string.Format(priceFormat, item["TotalPrice"]);
                item["SubtotalValue"] = string.Format("{0:n2}", item["SubtotalValue"]);
                item["TotalValue"] = string.Format("{0:n2}", item["TotalValue"]);
                // Discount becomes a formatted string only when DiscountAllowed is true; otherwise
                // it is the integer 0, so the field's type varies between lines.
                item["Discount"] = Convert.ToBoolean(item["DiscountAllowed"]) ? (object)string.Format("{0:n2}", item["Discount"]) : 0;
                var isUnitTotal = Convert.ToBoolean(item["IsUnitTotal"]);
                // A whole-unit quantity of 3 shows as "3", while 2.5 on another line shows as
                // "2.5000".
                item["Quantity"] = string.Format(isUnitTotal ? "{0:n0}" : "{0:n4}", item["Quantity"]);

                if (showState)
                {
                    // The stock is converted into the line's unit; whole-unit lines show only
                    // complete units, rounded down.
                    var stockLevel = Convert.ToDouble(item["StockLevel"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"]);
                    item["StockLevel"] = isUnitTotal ? string.Format("{0}", Math.Floor(stockLevel)) : string.Format("{0:n4}", stockLevel);
                }
                else
                {
                    item.Remove("StockLevel");
                    // Type is hidden together with the stock level.
                    item.Remove("Type");
                }

                // DefaultUnitNo 0 means the line has no auxiliary unit.
                var defaultUnitNo = Convert.ToInt16(item["DefaultUnitNo"]);
                // This must run after the stock conversion, which reads Denominator and Numerator
                // before they are removed here.
                if (defaultUnitNo == 0)
                {
                    item.Remove("AuxiliaryUnit");
                    item.Remove("Denominator");
                    item.Remove("Numerator");
                }

                // For language ids 6 and 7, names and units are converted from ANSI to Unicode.
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Name"]);
                    item["BasicUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["BasicUnit"]);
                    // Only a positive DefaultUnitNo converts AuxiliaryUnit, because zero has
                    // already removed it.
                    if (defaultUnitNo > 0)
                        item["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["AuxiliaryUnit"]);
                }
            }

            // The cart totals in Set5 use the same price precision, but VatValue always has two
            // decimals.
            foreach (var amounts in items.Set5)
            {
                amounts["NetAmount"] = string.Format(priceFormat, amounts["NetAmount"]);
                amounts["GrossAmount"] = string.Format(priceFormat, amounts["GrossAmount"]);
                amounts["VatValue"] = string.Format("{0:n2}", amounts["VatValue"]);
            }

            // This only reports the look-ahead check made before the row was dropped.
            return hasMore;
        }
        #endregion
    }
}
