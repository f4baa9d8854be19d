/*
 * Changes one cart item's quantity and returns that item's parameter result sets, reshaped for
 * display. It reads the item's current prices from GetCartItemParameters and writes them with the
 * new quantity through UpdateOrder. It then turns price and value fields into formatted strings
 * and adds UpdateOrder's altered items and exceeded states to the item row. Finally it copies
 * totals, weight and volume from GetCartSummary into the other result sets. The same response
 * object is changed in place and returned, so callers get the first call's shape with these edits.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class CartRepositoryAltum : CartRepositoryBase
    {
        public override async Task<Insight.Database.Results<object, object, object, object>> UpdateItemQuantity(int customerId, int contactId, byte cartId, int itemId, decimal quantity)
        {
            // Quantity goes to the stored call together with the identity's customer group, and
            // 600 is passed as the command timeout, as in the two calls below.
            var response = await Manager.Connection.GetCartItemParameters(
                customerId,
                contactId,
                cartId,
                itemId,
                quantity,
                null,
                null,
                IdentityService.GetIdentity().CustomerGroupId,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                600);
            var configurationRow = await GetConfiguration();
            // Only the first row of Set1 is read, so this expects at least one row to come back.
            var row = response.Set1[0];
            // HeaderId is kept in a local because the key is removed from the row before
            // UpdateOrder's results are merged and GetCartSummary is called.
            int headerId = Convert.ToInt32(row["HeaderId"]);
            // Convert.ToDecimal parses with the current culture, so a dot from the database is
            // swapped for the local separator first: with a "," culture, "12.50" becomes "12,50"
            // and parses to 12.50.
            decimal finalPrice =
                Convert.ToDecimal(
                    row["SubtotalPrice"].ToString().Replace(".",
                        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            decimal discount = Convert.ToDecimal(row["Discount"]);
            decimal finalGrossPrice =
                Convert.ToDecimal(
                    row["TotalPrice"].ToString().Replace(".",
                        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            decimal value =
                Convert.ToDecimal(
                    row["SubtotalValue"].ToString().Replace(".",
                        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            decimal grossValue =
                Convert.ToDecimal(
                    row["TotalValue"].ToString().Replace(".",
                        CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            // This flag is read now and passed to GetCartSummary further down.
            bool getDeliveryCost = Convert.ToBoolean(row["GetDeliveryCost"]);
            var precision = Convert.ToInt32(configurationRow["Precision"]);
            var changeItemResponse = await Manager.Connection.UpdateOrder(
                headerId: headerId, 
                itemId: itemId, 
                customerId: customerId, 
                quantity: quantity,
                finalPrice: finalPrice, 
                discount: discount,
                discountPromotion: null, discountCorrection: null, discountGlobal: null, discountPaymentForm: null,
                finalGrossPrice: finalGrossPrice,
                customerGroupId: IdentityService.GetIdentity().CustomerGroupId,
                commandTimeout: 600);
            // Precision 1 to 4 picks the "n" format width for the two unit prices. For example,
            // precision 3 turns 1234.5 into "1,234.500" in an en-US culture. Any other value
            // leaves these fields with their raw database values.
            switch (precision)
            {
                case 1:
                    row["SubtotalPrice"] = $"{finalPrice:n1}";
                    row["TotalPrice"] = $"{finalGrossPrice:n1}";
                    break;
                case 2:
                    row["SubtotalPrice"] = $"{finalPrice:n2}";
                    row["TotalPrice"] = $"{finalGrossPrice:n2}";
                    break;
                case 3:
                    row["SubtotalPrice"] = $"{finalPrice:n3}";
                    row["TotalPrice"] = $"{finalGrossPrice:n3}";
                    break;
                case 4:
                    row["SubtotalPrice"] = $"{finalPrice:n4}";
                    row["TotalPrice"] = $"{finalGrossPrice:n4}";
                    break;

            }
            // Line values and the discount always use two decimals, whatever the configured
            // precision is.
            row["SubtotalValue"] = $"{value:n2}";
            row["TotalValue"] = $"{grossValue:n2}";
            row["Discount"] = $"{discount:n2}";
            ((IDictionary<string, object>)row).Add("AlteredItems", changeItemResponse.Set1);
            ((IDictionary<string, object>)row).Add("ExceededStates", changeItemResponse.Set2[0]);
            ((IDictionary<string, object>)row).Remove("Id");
            ((IDictionary<string, object>)row).Remove("BasePriceNo");
            ((IDictionary<string, object>)row).Remove("PurchasePrice");
            ((IDictionary<string, object>)row).Remove("ReverseCharge");
            ((IDictionary<string, object>)row).Remove("VatValue");
            ((IDictionary<string, object>)row).Remove("Currency");
            ((IDictionary<string, object>)row).Remove("FromQuote");
            ((IDictionary<string, object>)row).Remove("HeaderId");
            // The summary is fetched after UpdateOrder has run, so its totals are read from the
            // changed header.
            var summary = await Manager.Connection.GetCartSummary(
                headerId: headerId, 
                customerId: customerId, 
                contactId: contactId, 
                getCustomerLimite: true, 
                getDeliveryCost: getDeliveryCost, 
                customerGroupId: IdentityService.GetIdentity().CustomerGroupId,
                commandTimeout: 600);
            // Every row in Set2 gets the same net, gross and VAT totals from the summary's first
            // row. VAT is formatted as-is, without the separator swap.
            foreach (var section in response.Set2)
            {
                section["NetAmount"] =
                    $"{Convert.ToDecimal(summary.Set1[0]["NetAmount"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)):n2}";
                section["GrossAmount"] =
                    $"{Convert.ToDecimal(summary.Set1[0]["GrossAmount"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)):n2}";
                section["VatValue"] =
                    $"{summary.Set1[0]["VatValue"]:n2}";
            }
            // Weight and volume are copied unformatted from the summary's third set into each Set4
            // row.
            foreach (var current in response.Set4)
            {
                current["WeightGross"] = summary.Set3[0]["WeightGross"];
                current["Volume"] = summary.Set3[0]["Volume"];
            }
            // The returned object is the original response, whose rows were edited above.
            return response;
        }
    }
}
