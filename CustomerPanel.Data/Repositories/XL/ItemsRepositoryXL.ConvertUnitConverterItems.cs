/*
 * Post-processes a two-set query result in place and returns the same object. For each row of Set1
 * it drops columns the caller may not see and reprices the row in its unit, either through the
 * discount calculation or by scaling the stored prices. It then rescales the stock level, converts
 * unit names for Czech and Slovak, and removes the columns that only the discount needs.
 * Order-level inputs are read from the first row of Set2, so Set2 must contain a row whenever
 * discounting runs.
 */
using System;
using System.Collections.Generic;
using Insight.Database;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;
using System.Globalization;
using CustomerPanel.Data.Infrastructure.DiscountPermission.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Repositories.XL
{
    /// <summary>
    /// Implementacja repozytorium artykułów dla "Comarch ERP XL"
    /// </summary>
    public partial class ItemsRepositoryXL : ItemsRepositoryBase
    {
        /// <summary>
        /// When articleId is given it replaces every row's own Id in the discount call. unitNo
        /// likewise overrides each row's DefaultUnitNo.
        /// </summary>
        private static Results<dynamic, dynamic> ConvertItems(Results<dynamic, dynamic> items, byte languageId, int customerId, int? articleId, short? unitNo, bool showCode, bool showState, bool showImages, bool calculateDiscount,
          IReadOnlyDictionary<string, object> configuration, IDiscountPermission discountPermission)
        {
      
            // Parsowanie wyników zapytania
            foreach (var item in items.Set1)
            {
                // Usuwanie kodu towaru
                if (!showCode)
                    ((IDictionary<string, object>)item).Remove("Code");

                // Usuwanie zdjęcia towaru
                if (!showImages)
                    ((IDictionary<string, object>)item).Remove("ImageId");

                // Przeliczenie rabatu
                if (calculateDiscount && discountPermission.Value)
                {
                    // The quantity passed is Numerator/Denominator, e.g. 12/1 gives 12 base units
                    // for one auxiliary unit. Each "." in PurchasePrice is swapped for the current
                    // culture's decimal separator so Convert parses it under that culture. With a
                    // zero Denominator the double division yields infinity or NaN instead of
                    // throwing.
                    var discount = CalculateArticleDiscount(customerId, (articleId ?? Convert.ToInt32(item["Id"])), Convert.ToDouble(item["Numerator"]) / Convert.ToDouble(item["Denominator"]), item["Currency"].ToString(),
                        Convert.ToInt16(item["BasePriceNo"]), Convert.ToInt32(items.Set2[0]["DeliveryMethodId"]), Convert.ToInt16(items.Set2[0]["PaymentFormId"]), Convert.ToInt32(items.Set2[0]["PaymentDate"]),
                        Convert.ToInt32(items.Set2[0]["VatExport"]), Convert.ToDouble(item["PurchasePrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)),
                        configuration["CompanyUnitPath"].ToString(), Convert.ToInt32(configuration["WithoutKgo"]),
                        Convert.ToInt32(items.Set2[0]["WarehouseId"]), Convert.ToInt32(item["ReverseCharge"]), Convert.ToByte(items.Set2[0]["VatDirection"]), Convert.ToInt32(configuration["Precision"]),
                        Convert.ToInt32(items.Set2[0]["QuantityPriceValue"]), Convert.ToInt32(configuration["PriceCalculatedDiscount"]), 0, 0, 0);

                    // A precision of 1 selects two decimals; any other value selects four. Both
                    // formats insert group separators, e.g. 1234.5 becomes "1,234.50" under en-US.
                    item["NetPrice"] = string.Format(discount.Precision == 1 ? "{0:n2}" : "{0:n4}", discount.NetPrice);
                    item["GrossPrice"] = string.Format(discount.Precision == 1 ? "{0:n2}" : "{0:n4}", discount.GrossPrice);
                } else {
                    // Here the discount calculation does not supply a precision, so it is read
                    // from configuration.
                    byte nrPrecision = Convert.ToByte(configuration["Precision"]);

                    // This is decimal division, so a zero Denominator throws. For example,
                    // Numerator 5 and Denominator 2 give 2.5, so a net price of 10 becomes 25.
                    var unitRatio = Convert.ToDecimal(item["Numerator"]) / Convert.ToDecimal(item["Denominator"]);
                    item["NetPrice"] = string.Format(nrPrecision == 1 ? "{0:n2}" : "{0:n4}", Convert.ToDecimal(item["NetPrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) * unitRatio);
                    item["GrossPrice"] = string.Format(nrPrecision == 1 ? "{0:n2}" : "{0:n4}", Convert.ToDecimal(item["GrossPrice"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)) * unitRatio);
                }

                // Przeliczenie stanu magazynowego
                if (showState)
                {
                    // Stock is converted by Denominator/Numerator, the inverse of the price ratio.
                    // Stock 25 with Numerator 12 and Denominator 1 gives 2.0833.
                    var stockLevel = Convert.ToDouble(item["StockLevel"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));
                    // With IsUnitTotal true the converted stock is floored to whole units, so
                    // 2.0833 becomes "2". Otherwise it is printed with four decimals.
                    item["StockLevel"] = Convert.ToBoolean(item["IsUnitTotal"]) ?
                        string.Format("{0}", Math.Floor(Convert.ToDecimal(stockLevel * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"])))) :
                        string.Format("{0:n4}", stockLevel * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"]));
                }
                else
                {
                    ((IDictionary<string, object>)item).Remove("StockLevel");
                    ((IDictionary<string, object>)item).Remove("Type");
                }

                // Pobranie domyślnej jednostki
                var unit = unitNo ?? Convert.ToInt16(item["DefaultUnitNo"]);

                // Czyszczenie pozostałych jednostek
                if (unit == 0)
                {
                    ((IDictionary<string, object>)item).Remove("AuxiliaryUnit");
                    ((IDictionary<string, object>)item).Remove("Denominator");
                    ((IDictionary<string, object>)item).Remove("Numerator");
                }

                // Konwersja z ANSI do UTF-8
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    item["BasicUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["BasicUnit"].ToString());

                    // At unit 0 the AuxiliaryUnit column was removed above, so it is converted
                    // only for positive units. A negative unit keeps the column but leaves it
                    // unconverted.
                    if (unit > 0)
                        item["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["AuxiliaryUnit"].ToString());
                }

                // Usuwanie danych potrzebnych tylko do wyliczenia rabatu
                if (!calculateDiscount)
                {
                    ((IDictionary<string, object>)item).Remove("ReverseCharge");
                    ((IDictionary<string, object>)item).Remove("BasePriceNo");
                    ((IDictionary<string, object>)item).Remove("PurchasePrice");
                }
            }
                    
            // The returned object is the caller's own result set, already modified.
            return items;
        }
    }
}
