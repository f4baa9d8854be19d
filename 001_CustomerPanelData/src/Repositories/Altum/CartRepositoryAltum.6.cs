namespace CustomerPanel.Data.Repositories.Altum
{
    using Base;
    using Insight.Database;
    using Interfaces;
    using Models;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;

    using Security;

    /// <summary>
    /// Class CartRepositoryAltum.
    /// </summary>
    public class CartRepositoryAltum : CartRepositoryBase
    { 
        /// <summary>
        /// Update Cart with Validation
        /// </summary>
        /// <param name="customerId">CustomerId</param>
        /// <param name="contactId">Contact Id</param>
        /// <param name="cartId">CartId</param>
        /// <param name="skip">Skip</param>
        /// <param name="take">Take</param>
        /// <param name="changedField">Altum change type</param>
        /// <param name="addressId">Delivery addressId</param>
        /// <param name="completionEntirely">Choose one</param>
        /// <param name="receiptDate">choose one</param>
        /// <param name="description">choose one</param>
        /// <param name="descriptionSI">choose one</param>
        /// <param name="deliveryMethod">choose one</param>
        /// <param name="sourceNumber">choose one</param>
        /// <param name="sourceNumberSI">choose one</param>
        /// <param name="paymentFormId">choose one</param>
        /// <param name="paymentDate">choose one</param>
        /// <param name="warehouseId">choose one</param>
        /// <returns>Task{IEnumerable{Results{dynamic,dynamic,dynamic}}}.</returns>
        public override async Task<IEnumerable<Results<dynamic, dynamic, dynamic>>> UpdateCartWithValidation(
            int customerId,
            int contactId,
            byte cartId,
            int skip,
            int take,
            int changedField,
            int? addressId,
            bool? completionEntirely,
            DateTime? receiptDate,
            string description,
            string descriptionSI,
            byte? deliveryMethod,
            string sourceNumber,
            string sourceNumberSI,
            byte? paymentFormId,
            DateTime? paymentDate,
            int? warehouseId)
        {
            int? date = null;
            if (paymentDate != null)
            {
                // Sends the payment date as a whole-day offset from today's midnight, e.g. a date
                // three days ahead gives 3 and a past date gives a negative count; round-tripping
                // today through its short date string drops the time so the time of day does not
                // shorten the count.
                date = (paymentDate.Value - Convert.ToDateTime(DateTime.Now.ToShortDateString())).Days;
            }

            var header = await Manager.Connection.UpdateCartHeader(
                customerId,
                contactId,
                cartId,
                skip,
                take,
                changedField,
                addressId,
                completionEntirely,
                receiptDate,
                description,
                descriptionSI,
                deliveryMethod,
                sourceNumber,
                sourceNumberSI,
                paymentFormId,
                date,
                warehouseId,
                null,
                IdentityService.GetIdentity().CustomerGroupId,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                null,
                600);

            //get shop configuration values
            var configuration = await GetConfiguration();
            var results = new List<Results<dynamic, dynamic, dynamic>>();

            // A zero change type returns an empty list after the header update has already run, so
            // neither the updated header nor a summary reaches the caller.
            if (changedField == 0)
            {
                return results;
            }

            //check whether stock values should be presented
            var showState = Convert.ToBoolean(configuration["ShowState"]);

            //get quantity accuracy value
            var precision = Convert.ToInt32(configuration["Precision"]);

            // Set2 must hold at least one row; the header id and delivery-cost flag from its first
            // row drive the summary call below, and an empty Set2 throws here.
            int headerId = Convert.ToInt32(header.Set2[0]["HeaderId"]);

            bool deliveryCost = Convert.ToBoolean(header.Set2[0]["GetDeliveryCost"]);

            // On login, lines are only reformatted for display; for any other change type, each
            // line is repriced through UpdateCartItem.
            foreach (var result in header.Set1)
            {
                //delete stock value if configuratino set to false
                if (changedField == (int)ChangeType.LogIn)
                {
                    if (showState)
                    {
                        //format stock availability value
                        var stockLevel = Convert.ToDouble(result["StockLevel"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                        int unitType = Convert.ToInt32(result["IsUnitTotal"]);
                        // IsUnitTotal picks the number of decimals shown for the converted stock;
                        // any value outside 0 to 4 leaves StockLevel in its raw form.
                        switch (unitType)
                        {
                            case 0:
                                // Converts the base stock level into the line's unit as stock
                                // times Denominator over Numerator, e.g. 10 base units with
                                // Denominator 1 and Numerator 4 gives 2.5, shown as 2 because this
                                // unit type is floored to whole units.
                                result["StockLevel"] = String.Format("{0}", Math.Floor(Convert.ToDecimal(stockLevel * Convert.ToDouble(result["Denominator"]) / Convert.ToDouble(result["Numerator"]))));
                                break;

                            case 1:
                                result["StockLevel"] = String.Format("{0:n1}", Convert.ToDecimal(stockLevel * Convert.ToDouble(result["Denominator"]) / Convert.ToDouble(result["Numerator"])));
                                break;

                            case 2:
                                result["StockLevel"] = String.Format("{0:n2}", Convert.ToDecimal(stockLevel * Convert.ToDouble(result["Denominator"]) / Convert.ToDouble(result["Numerator"])));
                                break;

                            case 3:
                                result["StockLevel"] = String.Format("{0:n3}", Convert.ToDecimal(stockLevel * Convert.ToDouble(result["Denominator"]) / Convert.ToDouble(result["Numerator"])));
                                break;

                            case 4:
                                result["StockLevel"] = String.Format("{0:n4}", Convert.ToDecimal(stockLevel * Convert.ToDouble(result["Denominator"]) / Convert.ToDouble(result["Numerator"])));
                                break;
                        }
                    }
                    else
                    {
                        //Removing items
                        ((IDictionary<string, object>)result).Remove("StockLevel");
                        ((IDictionary<string, object>)result).Remove("Type");
                    }

                    ((IDictionary<string, object>)result).Remove("Denominator");
                    ((IDictionary<string, object>)result).Remove("Numerator");

                    // Login lines skip the repricing below, and Denominator and Numerator are
                    // removed only on this path because they were needed just for the stock
                    // conversion.
                    continue;
                }

                // Reprices one line using its item and quantity, with the quantity parsed under
                // the same dot-to-culture separator swap as the stock level.
                KeyValuePair<decimal[], bool> cartLine = await UpdateCartItem(
                        customerId,
                        contactId,
                        cartId,
                        Convert.ToInt32(result["ItemId"]),
                        Convert.ToDecimal(result["Quantity"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)),
                        paymentFormId);

                //get dictionary for data check
                var dictionary = cartLine.Key;

                //format data in Cart header and Line
                switch (precision)
                {
                    case (int)FormatType.OneDecimalPlace:
                        result["SubtotalPrice"] = string.Format("{0:n1}", dictionary[0]);
                        result["TotalPrice"] = string.Format("{0:n1}", dictionary[1]);
                        break;

                    case (int)FormatType.TwoDecimalPlace:
                        result["SubtotalPrice"] = string.Format("{0:n2}", dictionary[0]);
                        result["TotalPrice"] = string.Format("{0:n2}", dictionary[1]);
                        break;

                    case (int)FormatType.ThreeDecimalPlace:
                        result["SubtotalPrice"] = string.Format("{0:n3}", dictionary[0]);
                        result["TotalPrice"] = string.Format("{0:n3}", dictionary[1]);
                        break;

                    case (int)FormatType.FourDecimalPlace:
                        result["SubtotalPrice"] = string.Format("{0:n4}", dictionary[0]);
                        result["TotalPrice"] = string.Format("{0:n4}", dictionary[1]);
                        break;
                }

                // Line values and discount are always shown with two decimals whatever the shop
                // precision, reading positions 2 to 4 of the array UpdateCartItem returns.
                result["SubtotalValue"] = string.Format("{0:n2}", dictionary[2]);
                result["TotalValue"] = string.Format("{0:n2}", dictionary[3]);
                result["Discount"] = string.Format("{0:n2}", dictionary[4]);

                //Removing items
                ((IDictionary<string, object>)result).Remove("Id");
                ((IDictionary<string, object>)result).Remove("Quantity");
                ((IDictionary<string, object>)result).Remove("BasePriceNo");
                ((IDictionary<string, object>)result).Remove("PurchasePrice");
                ((IDictionary<string, object>)result).Remove("ReverseCharge");
                ((IDictionary<string, object>)result).Remove("VatValue");
                ((IDictionary<string, object>)result).Remove("FromQuote");
            }

            // Calc cart summary
            if (changedField != (int)ChangeType.LogIn)
            {
                // The summary is only fetched after non-login changes, when lines have been
                // repriced, so the totals reflect the updated lines.
                Results<dynamic, dynamic, dynamic> summaryHeader = await
                                this.Manager.Connection.GetCartSummary
                                (
                                    headerId,
                                    customerId,
                                    contactId,
                                    true,
                                    deliveryCost,
                                    IdentityService.GetIdentity().CustomerGroupId,
                                    null,
                                    600
                                );
                foreach (var header1 in summaryHeader.Set1)
                {
                    // Summary amounts are parsed with the same dot separator swap and then shown
                    // with two decimals in the current culture.
                    header1["NetAmount"] = String.Format("{0:n2}", Convert.ToDecimal(header1["NetAmount"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                    header1["GrossAmount"] = String.Format("{0:n2}", Convert.ToDecimal(header1["GrossAmount"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                }

                // The summary goes into the results ahead of the header, so callers see it first
                // in the list whenever it is present.
                results.Add(summaryHeader);
            }

            //add action result to validation call
            results.Add(header);

            return results;
        }
    }
}
