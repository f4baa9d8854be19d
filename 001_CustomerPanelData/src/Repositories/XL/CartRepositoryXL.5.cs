using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class CartRepositoryXL : CartRepositoryBase
    {
        /// <summary>
        /// Recomputes one cart line after its quantity changes and returns the cart-item result
        /// sets with that line, the line totals, credit limit and weight/volume refreshed. Set1
        /// must hold at least one row.
        /// </summary>
        public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic>> GetCart(int cartId, int customerId, int contactId, int itemId, decimal quantity)
        {
            var configuration = await GetConfiguration();

            bool? CalculateDiscount = configuration["CalculateDiscount"] != null ? Convert.ToBoolean(configuration["CalculateDiscount"]) : (bool?)null;
            var IsReverseCharge = Convert.ToBoolean(configuration["IsReverseCharge"]);
            var GetDeliveryCost = configuration["GetDeliveryCost"] != null ? Convert.ToBoolean(configuration["GetDeliveryCost"]) : (bool?)null;
            var CompanyUnitId = configuration["CompanyUnitId"] != null ? Convert.ToInt32(configuration["CompanyUnitId"]) : (int?)null;
            var WarehouseId = Convert.ToInt32(configuration["WarehouseId"]);
            var WarehouseName = configuration["WarehouseName"] != null ? configuration["WarehouseName"].ToString() : null;
            var SysCurrency = configuration["SysCurrency"] != null ? configuration["SysCurrency"].ToString() : null;
            var QuantPriceValue = Convert.ToInt32(configuration["QuantityPriceValue"]);

            Results<dynamic, dynamic, dynamic, dynamic, dynamic> result = await Manager.Connection.GetCartItemParameters(
            customerId,
            contactId,
            cartId,
            itemId,
            default(decimal?),
            default(byte?),
            CalculateDiscount,
            default(int?),
            IsReverseCharge,
            GetDeliveryCost,
            CompanyUnitId,
            WarehouseId,
            WarehouseName,
            SysCurrency,
            QuantPriceValue,
            600);

            dynamic values = result.Set1[0];

            int numerator = Convert.ToInt32(values["Numerator"]);
            int denominator = Convert.ToInt32(values["Denominator"]);
            int headerId = Convert.ToInt32(values["HeaderId"]);
            byte vatDirection = Convert.ToByte(values["VatDirection"]);
            int precision = Convert.ToInt32(configuration["Precision"]);

            dynamic headerValues = (result.Set2 != null && result.Set2.Count > 0) ? result.Set2[0] : null;
            int deliveryMethodId = 0;
            int paymentFormId = 0;
            int paymentTime = 0;
            int vatExport = 0;
            string clientPath = string.Empty;
            int withoutKGO = 0;
            int warehouseID = 0;
            int priceCalculatedDiscount = 0;

            var containsHeaderValues = (result.Set2 != null && result.Set2.Count > 0);

            // A missing CalculateDiscount setting stops the request, and it is logged before the
            // exception is thrown.
            if (!CalculateDiscount.HasValue)
            {
                Logger.Log("CalculateDiscount parameter has null value", true);
                throw new Exception("CalculateDiscount parameter has null value");
            }

            // Discounts are recalculated only when the setting is on and a header row came back.
            // The header fields below are read only in that case and stay 0 or empty otherwise.
            var applyDiscount = CalculateDiscount.Value && containsHeaderValues;

            if (applyDiscount)
            {
                deliveryMethodId = Convert.ToInt32(headerValues["DeliveryMethodId"]);
                paymentFormId = Convert.ToInt16(headerValues["PaymentFormId"]);
                paymentTime = Convert.ToInt32(headerValues["PaymentDate"]);
                vatExport = Convert.ToInt32(headerValues["VatExport"]);
                clientPath = configuration["CompanyUnitPath"].ToString();
                withoutKGO = Convert.ToInt32(configuration["WithoutKgo"]);
                warehouseID = Convert.ToInt32(headerValues["WarehouseId"]);
                priceCalculatedDiscount = Convert.ToInt32(configuration["PriceCalculatedDiscount"]);
            }

            KeyValuePair<decimal[], bool> updateResult = await UpdateCartItem(
                headerId,
                itemId,
                customerId,
                Convert.ToInt32(values["Id"]),
                quantity,
                values["Currency"].ToString(),
                Convert.ToInt16(values["BasePriceNo"]),
                applyDiscount,
                Convert.ToInt32(values["FromQuote"]) > 0,
                deliveryMethodId,
                (short)paymentFormId,
                paymentTime,
                vatExport,
                Convert.ToDouble(values["PurchasePrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)),
                clientPath,
                withoutKGO,
                warehouseID,
                Convert.ToInt32(values["ReverseCharge"]),
                vatDirection,
                precision,
                QuantPriceValue,
                priceCalculatedDiscount,
                0,
                0,
                0,
                numerator,
                denominator,
                configuration);

            // The first element is the unit price and the second is the discount.
            decimal[] prices = updateResult.Key;

            if (applyDiscount)
            {
                if (vatDirection == 0)
                {
                    // A precision setting of 1 shows unit prices with 2 decimals, and any other
                    // value shows 4. Line values are always shown with 2 decimals.
                    values["SubtotalPrice"] = precision == 1 ? string.Format("{0:n2}", prices[0]) : string.Format("{0:n4}", prices[0]);
                    // When VAT is calculated from net, the returned price is net and gross adds
                    // VAT. For example, 100 + 100 × 23 / 100 = 123.
                    var totalPrice = prices[0] + prices[0] * Convert.ToDecimal(values["VatValue"]) / 100;
                    values["TotalPrice"] = precision == 1 ? string.Format("{0:n2}", totalPrice) : string.Format("{0:n4}", totalPrice);
                    values["SubtotalValue"] = string.Format("{0:n2}", quantity * prices[0]);
                    values["TotalValue"] = string.Format("{0:n2}", quantity * totalPrice);
                }
                else
                {
                    // When VAT is calculated from gross (vatDirection not 0), the returned price
                    // is gross and net is derived from it. For example, 123 with 23% VAT gives 123
                    // × 100 / 123 = 100.
                    var netPrice = prices[0] * 100 / (100 + Convert.ToDecimal(values["VatValue"]));
                    values["SubtotalPrice"] = precision == 1 ? string.Format("{0:n2}", netPrice) : string.Format("{0:n4}", netPrice);
                    values["TotalPrice"] = precision == 1 ? string.Format("{0:n2}", prices[0]) : string.Format("{0:n4}", prices[0]);
                    values["SubtotalValue"] = string.Format("{0:n2}", quantity * netPrice);
                    values["TotalValue"] = string.Format("{0:n2}", quantity * prices[0]);
                }

                values["Discount"] = string.Format("{0:n2}", prices[1]);
            }
            else
            {
                // Without the discount, the quantity is first scaled by the unit conversion ratio.
                // For example, 3 × 10 / 1 gives 30 before the stored per-unit values are
                // multiplied. The discount branch uses the raw quantity.
                quantity = quantity * numerator / denominator;

                values["SubtotalPrice"] = precision == 1 ? string.Format("{0:n2}", values["SubtotalPrice"]) : string.Format("{0:n4}", values["SubtotalPrice"]);
                values["TotalPrice"] = precision == 1 ? string.Format("{0:n2}", values["TotalPrice"]) : string.Format("{0:n4}", values["TotalPrice"]);
                values["SubtotalValue"] = string.Format("{0:n2}", quantity * values["SubtotalValue"]);
                values["TotalValue"] = string.Format("{0:n2}", quantity * values["TotalValue"]);
                values["Discount"] = string.Format("{0:n2}", values["Discount"]);
            }

            var dictionaryValues = (IDictionary<string, object>)values;
            // Carries the flag returned by UpdateCartItem alongside the new prices.
            dictionaryValues.Add("ExceededStates", updateResult.Value);

            // These internal fields are removed from the returned line only after UpdateCartItem
            // has read them.
            dictionaryValues.Remove("Id");
            dictionaryValues.Remove("BasePriceNo");
            dictionaryValues.Remove("PurchasePrice");
            dictionaryValues.Remove("ReverseCharge");
            dictionaryValues.Remove("VatValue");
            dictionaryValues.Remove("Currency");
            dictionaryValues.Remove("FromQuote");
            dictionaryValues.Remove("HeaderId");

            // The header row is taken out of Set2, so it is not returned to the caller.
            if (result.Set2.Count != 0)
            {
                result.Set2.RemoveAt(0);
            }

            if (!GetDeliveryCost.HasValue)
            {
                Logger.Log("GetDeliveryCost parameter has null value", true);
                throw new Exception("GetDeliveryCost parameter has null value");
            }

            Results<dynamic, dynamic, dynamic> cartSummaryResult = await Manager.Connection.GetCartSummary(headerId, customerId, contactId, true, GetDeliveryCost.Value, null, SysCurrency, 600);
            // Summary rows are matched by index, so Set1 of the summary must have at least as many
            // rows as Set3, in the same order.
            for (int j = 0; j < result.Set3.Count; j++)
            {
                result.Set3[j]["Count"] = cartSummaryResult.Set1[j]["Count"];

                result.Set3[j]["VatValue"] = string.Format("{0:n2}", cartSummaryResult.Set1[j]["VatValue"]);
                result.Set3[j]["NetAmount"] = precision == 1 ? string.Format("{0:n2}", cartSummaryResult.Set1[j]["NetAmount"]) : string.Format("{0:n4}", cartSummaryResult.Set1[j]["NetAmount"]);
                result.Set3[j]["GrossAmount"] = precision == 1 ? string.Format("{0:n2}", cartSummaryResult.Set1[j]["GrossAmount"]) : string.Format("{0:n4}", cartSummaryResult.Set1[j]["GrossAmount"]);
            }

            if (result.Set4.Count > 0)
            {
                // The credit limit is taken from the summary's second set, whose first row must
                // exist when Set4 has a row.
                result.Set4[0]["CreditLimit"] = cartSummaryResult.Set2[0]["CreditLimit"];
            }

            if (result.Set5.Count > 0)
            {
                // Weight and volume come from the summary's third set, and its first row must
                // exist when Set5 has a row.
                result.Set5[0]["WeightGross"] = cartSummaryResult.Set3[0]["WeightGross"];
                result.Set5[0]["Volume"] = cartSummaryResult.Set3[0]["Volume"];
            }

            return result;
        }
    }
}
