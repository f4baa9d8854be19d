/*
 * Post-processes each row of the first result set in place and returns the same Results object.
 * Each row is handled as a string-keyed dictionary. Columns the caller has not enabled are
 * dropped, prices are passed to ConvertPrices, and StockLevel is either rewritten as a formatted
 * quantity or removed together with Type. Unit-conversion columns are then removed when the
 * effective unit number is zero, three pricing columns are always removed, and FromBinary is
 * turned into a string.
 */
using CustomerPanel.Data.Repositories.Base;
using Insight.Database;
using System;
using System.Collections.Generic;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum
        : ItemsRepositoryBase
    {
        static Results<object, object> ConvertItems(Results<object, object> items, byte languageId, int customerId, int? articleId, short? unitNo, bool showCode, bool showState, bool showImages, bool calculateDiscount, IReadOnlyDictionary<string, object> configuration)
        {
            foreach (dynamic item in items.Set1)
            {
                // The cast requires every row to implement IDictionary<string, object>; all
                // removals and key lookups below go through it.
                var itemDict = (IDictionary<string, object>)item;

                if (!showCode)
                    itemDict.Remove("Code");

                if (!showImages)
                    itemDict.Remove("ImageId");


                ConvertPrices(item);

                if (showState)
                {
                    var unitPrecision = Convert.ToInt16(itemDict["UnitPrecision"]);
                    // The '.' is replaced with the current culture's decimal separator so that
                    // text such as "12.5" still parses where the separator is a comma.
                    var stockLevel = Convert.ToDouble(itemDict["StockLevel"].ToString().Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    // Stock is rescaled by Denominator/Numerator and formatted to UnitPrecision
                    // decimals. For example, stock 10 with Denominator 1 and Numerator 4 gives
                    // Floor(2.5) = "2" at precision 0 and "2.50" at precision 2. Precisions
                    // outside 0–4 leave StockLevel unchanged.
                    switch (unitPrecision)
                    {
                        case 0:
                            itemDict["StockLevel"] = string.Format("{0}", Math.Floor(stockLevel * Convert.ToDouble(itemDict["Denominator"]) / Convert.ToDouble(itemDict["Numerator"])));
                            break;
                        case 1:
                            itemDict["StockLevel"] = string.Format("{0:n1}", (stockLevel * Convert.ToDouble(itemDict["Denominator"]) / Convert.ToDouble(itemDict["Numerator"])));
                            break;
                        case 2:
                            itemDict["StockLevel"] = string.Format("{0:n2}", (stockLevel * Convert.ToDouble(itemDict["Denominator"]) / Convert.ToDouble(itemDict["Numerator"])));
                            break;
                        case 3:
                            itemDict["StockLevel"] = string.Format("{0:n3}", (stockLevel * Convert.ToDouble(itemDict["Denominator"]) / Convert.ToDouble(itemDict["Numerator"])));
                            break;
                        case 4:
                            itemDict["StockLevel"] = string.Format("{0:n4}", (stockLevel * Convert.ToDouble(itemDict["Denominator"]) / Convert.ToDouble(itemDict["Numerator"])));
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    ((IDictionary<string, object>)item).Remove("StockLevel");
                    ((IDictionary<string, object>)item).Remove("Type");
                }

                // A supplied unitNo overrides the row's DefaultUnitNo.
                var defaultUnitNo = unitNo ?? Convert.ToInt16(itemDict["DefaultUnitNo"]);

                // This runs after the stock conversion because that step still reads Denominator
                // and Numerator.
                if (defaultUnitNo == 0)
                {
                    ((IDictionary<string, object>)item).Remove("AuxiliaryUnit");
                    ((IDictionary<string, object>)item).Remove("Denominator");
                    ((IDictionary<string, object>)item).Remove("Numerator");
                }

                ((IDictionary<string, object>)item).Remove("ReverseCharge");
                ((IDictionary<string, object>)item).Remove("BasePriceNo");
                ((IDictionary<string, object>)item).Remove("PurchasePrice");

                // Rows without a FromBinary column, or with a null value there, are left as they
                // are.
                if (((IDictionary<string, object>)item).ContainsKey("FromBinary") && (itemDict["FromBinary"] != null))
                {
                    itemDict["FromBinary"] = Convert.ToString(itemDict["FromBinary"]);
                }
            }
            return items;
        }
    }
}
