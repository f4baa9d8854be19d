/*
 * Reshapes one dynamic result row in place for an items listing. It converts prices through
 * ConvertPrices, then either rewrites StockLevel as a formatted string in the default unit or
 * deletes the stock fields. It then drops the unit conversion fields when the default unit number
 * is 0, and finally removes PurchasePrice.
 */
using System;
using System.Collections.Generic;
using Insight.Database;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        /// <summary>
        /// A null showState takes the same branch as false. DefaultUnitNo must exist in every row,
        /// because it is read on both paths.
        /// </summary>
        private static void ConvertPricesAndStockLevel(dynamic row, bool? showState)
        {
            ConvertPrices(row); // Prices conversion
            if (showState == true) //If show states - convert stock level to the default unit with the unit precision
            {
                int unitPrecision = Convert.ToInt16(row["UnitPrecision"]);
                double stockLevel = Convert.ToDouble(row["StockLevel"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                // A precision outside 0–4 matches no case and leaves StockLevel as it came.
                switch (unitPrecision)
                {
                    case 0: // Use: {0}
                        // The stock is scaled by Denominator/Numerator, so stock 10, Denominator
                        // 1, Numerator 4 gives 2.5, which is floored to "2".
                        row["StockLevel"] = string.Format("{0}", Math.Floor(stockLevel * Convert.ToDouble(row["Denominator"]) / Convert.ToDouble(row["Numerator"])));
                        break;
                    case 1: // Use: {0:n1}
                        // The n formats add culture group separators, so in en-US 1234.56 becomes
                        // "1,234.6".
                        row["StockLevel"] = string.Format("{0:n1}", stockLevel * Convert.ToDouble(row["Denominator"]) / Convert.ToDouble(row["Numerator"]));
                        break;
                    case 2: // Use: {0:n2}
                        row["StockLevel"] = string.Format("{0:n2}", stockLevel * Convert.ToDouble(row["Denominator"]) / Convert.ToDouble(row["Numerator"]));
                        break;
                    case 3: // Use: {0:n3}
                        row["StockLevel"] = string.Format("{0:n3}", stockLevel * Convert.ToDouble(row["Denominator"]) / Convert.ToDouble(row["Numerator"]));
                        break;
                    case 4: // Use: {0:n4}
                        row["StockLevel"] = string.Format("{0:n4}", stockLevel * Convert.ToDouble(row["Denominator"]) / Convert.ToDouble(row["Numerator"]));
                        break;
                }
            }
            else
            {
                ((IDictionary<string, object>)row).Remove("StockLevel");
                ((IDictionary<string, object>)row).Remove("Type");
            }

            int unitNo = Convert.ToInt16(row["DefaultUnitNo"]);
            if (unitNo == 0) // If default unit = Sales unit, remove all conversion parameters
            {
                ((IDictionary<string, object>)row).Remove("AuxiliaryUnit");
                ((IDictionary<string, object>)row).Remove("Denominator");
                ((IDictionary<string, object>)row).Remove("Numerator");
            }
            ((IDictionary<string, object>)row).Remove("PurchasePrice"); //Remove PurchasePrice for safety
        }
    }
}
