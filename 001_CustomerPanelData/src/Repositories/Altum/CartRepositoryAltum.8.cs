using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Comarch.B2.Common;
using Comarch.B2.Core.Interfaces.Configuration;
using Comarch.B2.Core.Services;
using Comarch.B2.DataBaseObjects.Economic;
using Comarch.B2.DataBaseObjects.ShoppingCart;
using Comarch.B2.DataBaseObjects.Sprzedaz;
using Comarch.B2.Sales.Interfaces.Business;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Managers;
using CustomerPanel.Data.Mappers;
using CustomerPanel.Data.Models;
using CustomerPanel.Data.Models.InsightMappers.Altum;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Resources;
using CustomerPanel.Data.Security;
using Insight.Database;
using Comarch.B2.DataBaseObjects.Articles;
using Comarch.B2.DataBaseObjects.Accounting;
using Comarch.B2.DataBaseObjects.Global;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class CartRepositoryAltum : CartRepositoryBase
    {
        public override async Task<KeyValuePair<decimal[], bool>> AddToCart(int cartId, int customerId, int contactId, int itemId, decimal quantity, int? paymentFormId)
        {
            // A zero quantity is treated as one unit, so the figures fetched and the order line
            // written always describe at least one item.
            if (quantity == decimal.Zero)
            {
                quantity = 1;
            }

            // Slots hold, in order: subtotal price, total price, subtotal value, total value,
            // discount; callers read them by position.
            decimal[] resultValue = new decimal[5];

            var cartItemResult = await this.Manager.Connection.GetCartItemParameters(customerId, contactId, cartId, itemId, quantity, paymentFormId, null, IdentityService.GetIdentity().CustomerGroupId);
            var parameters = cartItemResult.Set1[0];
            var headerId = Convert.ToInt32(parameters["HeaderId"]);
            // The database figures arrive with a dot as decimal separator; swapping it for the
            // current culture's separator lets Convert.ToDecimal, which parses with the current
            // culture, read them, e.g. "12.50" becomes "12,50" under a comma culture.
            var priceSubTotal = Convert.ToDecimal(parameters["SubtotalPrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            var priceTotal = Convert.ToDecimal(parameters["TotalPrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            var valueSubTotalPrice = Convert.ToDecimal(parameters["SubtotalValue"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            var valueTotalPrice = Convert.ToDecimal(parameters["TotalValue"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            var discount = Convert.ToDecimal(parameters["Discount"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
            resultValue[0] = priceSubTotal;
            resultValue[1] = priceTotal;
            resultValue[2] = valueSubTotalPrice;
            resultValue[3] = valueTotalPrice;
            resultValue[4] = discount;

            // The order line is written with the same quantity and the parsed price and discount
            // returned to the caller, keeping both in step.
            var updateResult = await this.Manager.Connection.UpdateOrder(headerId, itemId, customerId, quantity, priceSubTotal, discount, null, null, null, null, priceTotal, IdentityService.GetIdentity().CustomerGroupId);

            // The success flag is the first entry of the update's second result set.
            return new KeyValuePair<decimal[], bool>(resultValue, updateResult.Set2[0]);
        }
    }
}
