/*
 * Loads one quote's details through the database connection and reshapes the returned row sets for
 * display. The first row of Set4 acts as the header. Its ShowCode and ShowState flags decide
 * whether product codes, stock levels and state colours reach the caller, and Set5 holds the item
 * lines. Prices and stock levels are turned into culture-formatted strings, and Czech or Slovak
 * text is converted from ANSI. The header then gains two values from application settings.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;
using System;
using System.Configuration;
using System.Drawing;
using System.Globalization;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class QuotesRepositoryAltum : QuotesRepositoryBase
    {
        /// <summary>
        /// Returns the same result object it queried, mutated in place, so every change below is
        /// visible to the caller.
        /// </summary>
        public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetQuoteDetails(byte languageId, int customerId, int contactId, int quoteId)
        {
            // The language id is passed both as-is and mapped to its ERP id, together with the
            // default ERP language and the customer group of the current identity.
            var result = await Manager.Connection.GetQuoteDetails(languageId: languageId, customerId: customerId, contactId: contactId, quoteId: quoteId,
                erpLanguageId: (int)ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId),
                defaultLanguageId: (int)ActiveLanguagesHolder.GetErpIdFromDefaultLanguageId(), customerGroupId: CustomerPanel.Data.Security.IdentityService.GetIdentity().CustomerGroupId);

            // Set4 must hold at least one row or this indexing throws. The two flags read here
            // govern both the header and every item line later.
            var showProductCode = Convert.ToBoolean(result.Set4[0]["ShowCode"]);
            var showProductState = Convert.ToBoolean(result.Set4[0]["ShowState"]);

            if (showProductState)
            {
                // Colours arrive as integer ARGB values and become HTML strings; for example
                // -65536 (0xFFFF0000) becomes "#FF0000", with the alpha dropped.
                result.Set4[0]["StateAvailableColor"] = ColorTranslator.ToHtml((Color)Color.FromArgb(Convert.ToInt32(result.Set4[0]["StateAvailableColor"])));
                result.Set4[0]["StateNoneColor"] = ColorTranslator.ToHtml((Color)Color.FromArgb(Convert.ToInt32(result.Set4[0]["StateNoneColor"])));
            }
            else
            {
                ((System.Collections.Generic.IDictionary<String, Object>)result.Set4[0]).Remove("StateAvailableColor");
                ((System.Collections.Generic.IDictionary<String, Object>)result.Set4[0]).Remove("StateNoneColor");
            }

            // Only Czech and Slovak texts pass through the ANSI-to-Unicode conversion; other
            // languages keep the strings as returned.
            if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
            {
                foreach (var item in result.Set1)
                {
                    item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Name"]);
                    item["Value"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Value"]);
                }

                // Every Set4 row is converted here, although the other header changes touch only
                // the first row.
                foreach (var item in result.Set4)
                {
                    item["PaymentForm"] = AnsiToUnicode.ConvertAnsiToUnicode(item["PaymentForm"]);
                    item["DeliveryMethod"] = AnsiToUnicode.ConvertAnsiToUnicode(item["DeliveryMethod"]);
                    item["Description"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Description"]);
                }
            }

            // Each item line is reshaped in place; Code, StockLevel and Type keys are removed
            // rather than blanked when their flags are off.
            foreach (var item in result.Set5)
            {
                if (!showProductCode)
                    ((System.Collections.Generic.IDictionary<String, Object>)item).Remove("Code");

                // Precision 1 to 4 picks the number of decimals; any other value leaves Price as
                // returned. A dot is swapped for the culture separator before parsing, so "12.5"
                // under a comma culture becomes "12,5", then 12.5, and with precision 2 the result
                // is "12,50".
                switch ((short)Convert.ToInt16(item["Precision"]))
                {
                    case 1:
                        item["Price"] = String.Format("{0:n1}", Convert.ToDecimal(item["Price"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 2:
                        item["Price"] = String.Format("{0:n2}", Convert.ToDecimal(item["Price"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 3:
                        item["Price"] = String.Format("{0:n3}", Convert.ToDecimal(item["Price"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 4:
                        item["Price"] = String.Format("{0:n4}", Convert.ToDecimal(item["Price"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                }

                // Net and gross values always get two decimals, whatever Precision says.
                item["NetValue"] = String.Format("{0:n2}", Convert.ToDecimal(item["NetValue"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                item["GrossValue"] = String.Format("{0:n2}", Convert.ToDecimal(item["GrossValue"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));

                // Null is kept as null; anything else becomes its string form.
                if (item["FromBinary"] != null)
                    item["FromBinary"] = Convert.ToString(item["FromBinary"]);

                if (showProductState)
                {
                    // Stock is parsed as double using the same dot-to-separator swap as the
                    // prices.
                    var stockLevel = Convert.ToDouble(item["StockLevel"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                    switch ((short)Convert.ToInt16(item["UnitPrecision"]))
                    {
                        // Unit precision 0 floors instead of rounding, so 7.9 becomes "7"; values
                        // outside 0 to 4 leave StockLevel unformatted.
                        case 0:
                            item["StockLevel"] = String.Format("{0}", Math.Floor(Convert.ToDecimal(stockLevel)));
                            break;
                        case 1:
                            item["StockLevel"] = String.Format("{0:n1}", stockLevel);
                            break;
                        case 2:
                            item["StockLevel"] = String.Format("{0:n2}", stockLevel);
                            break;
                        case 3:
                            item["StockLevel"] = String.Format("{0:n3}", stockLevel);
                            break;
                        case 4:
                            item["StockLevel"] = String.Format("{0:n4}", stockLevel);
                            break;
                    }
                }
                else
                {
                    ((System.Collections.Generic.IDictionary<String, Object>)item).Remove("StockLevel");
                    ((System.Collections.Generic.IDictionary<String, Object>)item).Remove("Type");
                }

                // Item names and units get the same Czech/Slovak conversion as the header rows.
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Name"]);
                    item["Unit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Unit"]);
                    item["UnitConversion"] = AnsiToUnicode.ConvertAnsiToUnicode(item["UnitConversion"]);
                }
            }

            ((System.Collections.Generic.IDictionary<String, Object>)result.Set4[0]).Remove("Precision");
            ((System.Collections.Generic.IDictionary<String, Object>)result.Set4[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
            ((System.Collections.Generic.IDictionary<String, Object>)result.Set4[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));

            // Before returning, the header loses Precision and gains CartCount and ApplicationId.
            // Add throws if the query already returned either key, and a missing setting converts
            // to 0.
            return result;
        }
    }
}
