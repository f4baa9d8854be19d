using Insight.Database;
using System;
using CustomerPanel.Data.Entities;
using CustomerPanel.Data.Helpers;
using System.Globalization;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class OrdersRepositoryAltum : CustomerPanel.Data.Repositories.Base.OrdersRepositoryBase
    {
        /// <summary>
        /// Values are replaced in place with display strings, so they are no longer numeric
        /// afterwards.
        /// </summary>
        private static Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic> ConvertItems(Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic> items)
        {
            foreach (var item in items.Set5)
            {
                // Swapping "." for the current decimal separator lets Convert.ToDecimal parse with
                // the current culture. For example, "1234.5" under a comma culture becomes
                // "1234,5" and is shown as "1 234,50", since n2 also adds group separators.
                item["Price"] = string.Format("{0:n2}", Convert.ToDecimal(item["Price"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                item["Value"] = string.Format("{0:n2}", Convert.ToDecimal(item["Value"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
            }

            // Set6 must hold at least one row; only its first row's totals are reformatted.
            items.Set6[0]["Net"] = string.Format("{0:n2}", Convert.ToDecimal(items.Set6[0]["Net"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
            items.Set6[0]["VatValue"] = string.Format("{0:n2}", Convert.ToDecimal(items.Set6[0]["VatValue"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
            items.Set6[0]["Gross"] = string.Format("{0:n2}", Convert.ToDecimal(items.Set6[0]["Gross"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));

            return items;
        }
    }
}
