/*
 * Cart repository operations for item details, quantity changes, header updates, payment forms,
 * stock-exceeding items and import permission, each run as a database call on Manager.Connection
 * with a 600-second timeout. Settings come from GetConfiguration, which is keyed by the customer
 * of the current identity and not by any customerId argument. UpdateItemQuantity reads the item's
 * parameters and checks them against the bulk quantity. It then hands the values and settings to
 * UpdateCartItem, which scales the quantity, may work out discounts, and writes the row through
 * UpdateOrder. Finally the item parameters are read again.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.CartImportPermission.Abstract;
using CustomerPanel.Data.Infrastructure.CartImportPermission.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Abstract;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using System.Web;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class CartRepositoryXL : CartRepositoryBase
    {
        public override async Task<Results<object, object, object>> GetCartItemDetails(byte languageId, int customerId, int contactId, byte cartId, int itemId)
        {
            // The application language is mapped to the ERP language id, which is nullable and
            // goes to the query as it is.
            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            return await Manager.Connection.GetCartItemDetails(customerId, contactId, cartId, itemId, erpLanguageId, null, 600);
        }

        public override async Task<Results<object, object, object, object>> UpdateItemQuantity(
            int customerId,
            int contactId,
            byte cartId,
            int itemId,
            decimal quantity)
        {
            {
                // Settings are read before the item so that every value UpdateCartItem needs is
                // ready in one dictionary.
                var dic = await GetConfiguration();

                Results<dynamic, dynamic, dynamic, dynamic> result;
                // The warehouse comes from the header row in the second result set of the item
                // parameters and is passed to the discount calculation; this throws when the cart
                // has no header row.
                var cartItemParameters = await Manager.Connection.GetCartItemParameters(customerId, contactId, cartId, itemId, null, null, commandTimeout: 600);
                var warehouseId = Convert.ToInt32(cartItemParameters.Set2[0]["WarehouseId"]);
                var cartItemDetails =
                    cartItemParameters.Set1;
                // BulkQuantity, FromQuote, HeaderId, Id, Currency, BasePriceNo, Numerator and
                // Denominator all come from the first item row, so a cart without that row throws
                // before any update.
                var bulkQuantity = Convert.ToDecimal(cartItemDetails[0]["BulkQuantity"]);
                bool calculateDiscount = Convert.ToBoolean(dic["CalculateDiscount"]);

                // Any positive FromQuote count marks the item as coming from a quote, which turns
                // off discount calculation in UpdateCartItem.
                bool fromQuote = Convert.ToInt32(cartItemDetails[0]["FromQuote"]) > 0;

                // Only a quantity of at least the bulk quantity goes through the update paths; a
                // smaller value leaves the cart untouched and returns the current item details.
                if (quantity >= bulkQuantity)
                {
                    int? headerId = Convert.ToInt32(cartItemDetails[0]["HeaderId"]);

                    // Payment date, reverse charge and VAT direction are passed as zero. The
                    // configured CalculateFromDeliveryValues fills the priceCalculatedDiscount
                    // slot.
                    var updateResult = await UpdateCartItem(headerId, itemId, customerId, Convert.ToInt32(cartItemDetails[0]["Id"]), quantity, Convert.ToString(cartItemDetails[0]["Currency"]), Convert.ToInt16(cartItemDetails[0]["BasePriceNo"]), calculateDiscount, fromQuote, Convert.ToInt32(dic["DeliveryMethodId"]), Convert.ToInt16(dic["PaymentFormId"]), 0, Convert.ToInt32(dic["VatExport"]), Convert.ToDouble(dic["PurchaseCost"]), Convert.ToString(dic["CompanyUnitPath"]), Convert.ToInt32(dic["WithoutKgo"]), warehouseId, 0, 0, Convert.ToInt32(dic["Precision"]), Convert.ToInt32(dic["QuantityPriceValue"]), Convert.ToInt32(dic["CalculateFromDeliveryValues"]), Convert.ToInt32(dic["CalculateFromAccountantValues"]), Convert.ToInt32(dic["Revenue"]),
                           Convert.ToInt32(dic["DiscountRevenue"]), Convert.ToInt32(cartItemDetails[0]["Numerator"]), Convert.ToInt32(cartItemDetails[0]["Denominator"]), dic);

                    // The parameters are read again after the update, so the caller gets the
                    // stored state, not the row read before the change.
                    result = updateResult.Key.Length == 0 ? (await Manager.Connection.GetCartItemParameters(customerId, contactId, cartId, itemId, null, null, commandTimeout: 600)) : (await Manager.Connection.GetCartItemParameters(customerId, contactId, cartId, itemId, null, null, commandTimeout: 600));

                    return result;
                }
                else
                {
                    return cartItemParameters;
                }
            }
        }

        /// <summary>
        /// The single result set is wrapped in a one-element list to match the base signature.
        /// </summary>
        public override async Task<IEnumerable<Results<object, object, object>>> UpdateCartHeader(int customerId, int contactId, byte cartId, int skip, int take, byte changedField, int addressId, byte? completionEntirely, DateTime? receiptDate, string description, string descriptionSI, string deliveryMethod, string sourceNumber, string sourceNumberSI, byte? paymentFormId, DateTime? paymentDate, int? warehouseId)
        {
            // The payment date goes to the database as a whole-day offset from today.
            return new List<Results<object, object, object>> { await Manager.Connection.UpdateCartHeader(customerId, contactId, cartId, skip, take, changedField, addressId, completionEntirely, receiptDate, description, descriptionSI, deliveryMethod, sourceNumber, sourceNumberSI, paymentFormId, (paymentDate - DateTime.Today)?.Days, warehouseId, commandTimeout: 600) };
        }

        /// <summary>
        /// Returns a pair: the converted price and effective discount, both zero when no discount
        /// is calculated, plus the flag UpdateOrder returns in its second result set.
        /// </summary>
        private async Task<KeyValuePair<decimal[], bool>> UpdateCartItem(int? headerId, int itemId, int customerId, int articleId, decimal quantity, string currency, short basePriceNo, bool calculateDiscount, bool fromQuote, int deliveryMethodId, short paymentFormId, int paymentDate, int vatExport, double purchaseCost, string companyUnitPath, int priceWithoutKgo, int warehouseId, int reverseCharge, byte vatDirection, int precision, int quantityPriceValue, int priceCalculatedDiscount,
           int calculateFromAccountantValues, int revenue, int discountRevenue, int numerator, int denominator, IReadOnlyDictionary<string, object> configuration)
        {
            // The quantity is turned into the unit the database stores. For example, 5 with
            // numerator 10 and denominator 1 gives 50. A zero denominator throws
            // DivideByZeroException.
            quantity = quantity * numerator / denominator;

            // A quantity that scales to zero is raised to 1, so UpdateOrder never gets a zero
            // quantity.
            if (quantity == 0)
            {
                quantity = 1;
            }

            decimal[] discountPrice = new decimal[2];

            Results<OrderHeaderWorkStatus, bool> result;
            // A missing (null) setting is passed as null to UpdateOrder instead of being
            // converted.
            int? companyUnitId = (configuration["CompanyUnitId"] != null) ? Convert.ToInt32(configuration["CompanyUnitId"]) : (int?)null;
            bool? stockFromWarehouse = (configuration["StockFromWarehouse"] != null) ? Convert.ToBoolean(configuration["StockFromWarehouse"]) : (bool?)null;
            bool? stockFunctionXl = (configuration["StockFunctionXl"] != null) ? Convert.ToBoolean(configuration["StockFunctionXl"]) : (bool?)null;


            // Discounts are worked out only when the configuration enables them and the item did
            // not come from a quote. Otherwise every price and discount field goes to UpdateOrder
            // as null.
            if (calculateDiscount && !fromQuote)
            {
                decimal? discountGlobal = null;
                decimal? discountPaymentForm = null;

                // Global and payment-form discounts come from the header calculation. When there
                // is no header they stay null.
                if (headerId != null)
                {
                    var discountRepository = new DiscountRepositoryBase();
                    decimal[] discounts = discountRepository.CalculateHeaderDiscount(customerId, deliveryMethodId,
                        paymentFormId, paymentDate, vatExport, companyUnitPath, vatDirection);
                    discountGlobal = discounts[0];
                    discountPaymentForm = discounts[1];
                }

                // The permission check uses the contact of the current identity, because this
                // method takes no contact argument.
                IDiscountPermission discountPermission =
                    new DiscountPermission(await Manager.Connection.CheckDiscountPermission(customerId,
                        IdentityService.GetIdentity().ContactId, articleId, 600));



                // The article discount is worked out from the already scaled quantity, passed as a
                // double.
                var totalDiscount = ItemsRepositoryXL.CalculateArticleDiscount(customerId, articleId,
                    Convert.ToDouble(quantity), currency, basePriceNo, deliveryMethodId, paymentFormId, paymentDate,
                    vatExport, purchaseCost, companyUnitPath, priceWithoutKgo, warehouseId, reverseCharge, vatDirection,
                    precision, quantityPriceValue, priceCalculatedDiscount, calculateFromAccountantValues, revenue,
                    discountRevenue, null);

                decimal basePrice, discountPromotion, discountCorrection;

                // Without discount permission the base price is used and promotion, correction and
                // effective discount are zero, in the returned pair and in what UpdateOrder saves.
                if (discountPermission.Value)
                {
                    basePrice = totalDiscount.DiscountPrice;
                    discountPromotion = totalDiscount.DiscountPromotion;
                    discountCorrection = totalDiscount.DiscountCorrection;
                    // The price is scaled by the same ratio as the quantity. For example, 2.00
                    // with numerator 10 and denominator 1 gives 20.00.
                    discountPrice[0] = basePrice * numerator / denominator;
                    discountPrice[1] = totalDiscount.DiscountEffective;
                }
                else
                {
                    basePrice = totalDiscount.BasePrice;
                    discountPromotion = 0;
                    discountCorrection = 0;
                    discountPrice[0] = basePrice * numerator / denominator;
                    discountPrice[1] = 0;
                }

                result = await Manager.Connection.UpdateOrder(headerId, itemId, customerId, quantity, basePrice,
                    discountPrice[1], discountPromotion, discountCorrection, discountGlobal,
                    discountPaymentForm, null, null, companyUnitId, stockFunctionXl, stockFromWarehouse, 600);
            }
            else
            {
                // Only the quantity and the stock settings change here, because all price and
                // discount arguments are null.
                result = await Manager.Connection.UpdateOrder(headerId, itemId, customerId, quantity, null, null,
                    null, null, null, null, null, null, companyUnitId, stockFunctionXl, stockFromWarehouse, 600);

            }

            // Set2 must hold at least one row, or indexing it throws.
            return new KeyValuePair<decimal[], bool>(discountPrice, result.Set2[0]);

        }

        /// <summary>
        /// Payment forms are filtered by the configured company unit when one is set.
        /// </summary>
        public override async Task<IEnumerable<object>> GetPaymentForms(byte languageId, int customerId, int contactId, byte cartId)
        {
            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            var dic = await GetConfiguration();

            int? companyUnitId = (dic["CompanyUnitId"] != null) ? Convert.ToInt32(dic["CompanyUnitId"]) : (int?)null;

            // Both the application language id and its ERP id are sent to the query.
            var paymentForms = await Manager.Connection.GetPaymentForms(languageId, customerId, contactId, cartId, erpLanguageId, null, companyUnitId, 600);



            return paymentForms;

        }

        public override async Task<Results<object>> GetCartItemsWithExceededStates(byte languageId, int customerId, int contactId, byte cartId)
        {
            var dic = await GetConfiguration();
            // A missing system currency is passed as null.
            string sysCurrency = (dic["SysCurrency"] != null) ? dic["SysCurrency"].ToString() : null;


            return await Manager.Connection.GetCartItemsWithExceededStates(languageId, customerId, contactId, cartId, null, sysCurrency, 600);
        }

        public override async Task<ICartImportPermission> CheckCartImportPermission(int customerId, int contactId, int? customerGroupId)
        {
            // The customerGroupId argument is not passed to the database. The permission depends
            // only on the customer and contact.
            return new CartImportPermission(await Manager.Connection.CheckCartImportPermission(customerId, contactId, null, 600));
        }

        /// <summary>
        /// The identity's customer is the configuration key, so settings follow the signed-in
        /// customer.
        /// </summary>
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identitifer =
                new CustomerIdentifier(IdentityService.GetIdentity().CustomerId);

            return await _configurationProvider.GetConfiguration(identitifer);
        }



        /// <summary>
        /// Checks showCode, then showState, then showImages. The first null one is logged and then
        /// raised as an exception, so later values are not checked.
        /// </summary>
        private async Task LogMessageThrowExceptionIfRequired(bool? showImages, bool? showCode, bool? showState)
        {
            if (!showCode.HasValue)
            {
                Logger.Log("ShowCode parameter has null value", true);
                throw new Exception("ShowCode parameter has null value");
            }
            if (!showState.HasValue)
            {
                Logger.Log("ShowState parameter has null value", true);
                throw new Exception("ShowState parameter has null value");
            }
            if (!showImages.HasValue)
            {
                Logger.Log("ShowImages parameter has null value", true);
                throw new Exception("ShowImages parameter has null value");
            }
        }
    }
}
