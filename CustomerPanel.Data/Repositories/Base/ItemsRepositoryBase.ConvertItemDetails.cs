/*
 * Reshapes the multi-set result of an item detail query in place before it is returned. For each
 * item row in Set1 it removes columns that the display flags hide, turns prices and stock level
 * into formatted strings, drops unit columns when no auxiliary unit applies, and converts text for
 * Czech and Slovak. It also removes internal pricing columns. Attachment rows in Set5 get a
 * generated hash, image rows in Set6 get their binary value as a string, and Set7 and Set8 go
 * through FormatAdditionalItemsDisplay. When source is 1, the first Set2 row also receives
 * CartCount and ApplicationId from the application settings.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract partial class ItemsRepositoryBase
    {
        /// <summary>
        /// Rows are dynamic objects that are cast to IDictionary&lt;string, dynamic&gt;, so
        /// removing a key removes that column from the output. The same results object is returned,
        /// not a copy. For every attachment row, articleId.Value is read, so an article id must be
        /// passed whenever Set5 has rows.
        /// </summary>
        protected static Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>
            ConvertItemDetails(
            Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic> items,
            byte languageId, int customerId, int? articleId, short? unitNo, bool showCode, bool showState,
            bool showImages, bool calculateDiscount, byte source, IReadOnlyDictionary<string, object> configuration, 
            IGetAttachmentHashGenerator getAttachmentHashGenerator)
        {
            foreach (var item in items.Set1)
            {
                if (!showCode)
                {
                    // Removing a key that the row does not have just returns false, so these
                    // removals do not depend on the query returning the column.
                    IDictionary<string, dynamic> value = item;
                    value.Remove("Code");
                }

                if (!showImages)
                {
                    IDictionary<string, dynamic> itemColumns = item;
                    itemColumns.Remove("ImageId");
                }

                // This is read again for every item. The dictionary indexer throws if Precision is
                // missing, and any value other than 1 to 4 leaves both prices unformatted.
                int precision = Convert.ToInt16(configuration["Precision"]);

                switch (precision)
                {
                    case 1:
                        // The price is turned into text, any '.' is replaced with the current
                        // culture's decimal separator, and the text is parsed back and formatted
                        // with group separators. For example, under en-US 1234.56 becomes
                        // "1,234.6".
                        item["NetPrice"] = String.Format(@"{0:n1}", Convert.ToDecimal(Convert.ToString(item["NetPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));  
                        item["GrossPrice"] = String.Format(@"{0:n1}", Convert.ToDecimal(Convert.ToString(item["GrossPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));  
                        break;
                    case 2:
                        item["NetPrice"] = String.Format(@"{0:n2}", Convert.ToDecimal(Convert.ToString(item["NetPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        item["GrossPrice"] = String.Format(@"{0:n2}", Convert.ToDecimal(Convert.ToString(item["GrossPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 3:
                        item["NetPrice"] = String.Format(@"{0:n3}", Convert.ToDecimal(Convert.ToString(item["NetPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        item["GrossPrice"] = String.Format(@"{0:n3}", Convert.ToDecimal(Convert.ToString(item["GrossPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                    case 4:
                        item["NetPrice"] = String.Format(@"{0:n4}", Convert.ToDecimal(Convert.ToString(item["NetPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        item["GrossPrice"] = String.Format(@"{0:n4}", Convert.ToDecimal(Convert.ToString(item["GrossPrice"]).Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)));
                        break;
                }

                if (showState)
                {
                    // A UnitPrecision outside 0 to 4 leaves StockLevel as its raw value.
                    int unitPrecision = Convert.ToInt16(item["UnitPrecision"]);
                    var stockLevel = Convert.ToDouble(item["StockLevel"].ToString().Replace(@".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                    // The stock is rescaled by Denominator divided by Numerator. With stock 10,
                    // Denominator 1 and Numerator 4 the result is 2.5, which precision 0 floors to
                    // "2" and precision 2 shows as "2.50". A zero Numerator gives a double
                    // Infinity or NaN rather than an exception.
                    switch (unitPrecision)
                    {
                        case 0:
                            item["StockLevel"] = String.Format(@"{0}", Math.Floor(stockLevel * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"])));
                            break;
                        case 1:
                            item["StockLevel"] = String.Format(@"{0:n1}", stockLevel * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"]));
                            break;
                        case 2:
                            item["StockLevel"] = String.Format(@"{0:n2}", stockLevel * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"]));
                            break;
                        case 3:
                            item["StockLevel"] = String.Format(@"{0:n3}", stockLevel * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"]));
                            break;
                        case 4:
                            item["StockLevel"] = String.Format(@"{0:n4}", stockLevel * Convert.ToDouble(item["Denominator"]) / Convert.ToDouble(item["Numerator"]));
                            break;
                    }
                }
                else
                {
                    // When stock state is hidden, the Type column is removed along with
                    // StockLevel.
                    IDictionary<string, dynamic> value = item;
                    value.Remove("StockLevel");

                    {
                        IDictionary<string, dynamic> itemColumns = item;
                        itemColumns.Remove("Type");
                    }
                }

                // A unitNo passed by the caller overrides the item's DefaultUnitNo. The stock
                // calculation above must run before this block, because this block can remove the
                // Denominator and Numerator it reads.
                int actualUnitNo = unitNo ?? Convert.ToInt16(item["DefaultUnitNo"]);
                if (actualUnitNo == 0)
                {
                    IDictionary<string, dynamic> value = item;
                    value.Remove("AuxiliaryUnit");

                    {
                        IDictionary<string, dynamic> itemColumns = item;
                        itemColumns.Remove("Denominator");
                    }

                    {
                        IDictionary<string, dynamic> itemColumns = item;
                        itemColumns.Remove("Numerator");
                    }
                }

                // Name is converted only when source is 1, while BasicUnit is always converted.
                // AuxiliaryUnit is converted only when actualUnitNo is above 0, so it is never
                // read after the removal above.
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    if (source == 1)
                    {
                        item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(Convert.ToString(item["Name"]));
                    }

                    item["BasicUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(Convert.ToString(item["BasicUnit"]));

                    if (actualUnitNo > 0)
                    {
                        item["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(Convert.ToString(item["AuxiliaryUnit"]));
                    }
                }

                {
                    // These three columns are removed from every item whatever the flags are.
                    IDictionary<string, dynamic> value = item;
                    value.Remove("ReverseCharge");
                    value.Remove("BasePriceNo");
                    value.Remove("PurchasePrice");
                }
            }

            foreach (var attachment in items.Set5)
            {
                // The unboxing cast needs Id to be stored as an int exactly; a boxed long or short
                // throws InvalidCastException.
                int attachmentId = (int)attachment["Id"];
                // XL decodes the link without the customer group, so its link is made by the XL request.
                IGetAttachmentHashGenerateResponse hashResponse = AppSettings.GetApplicationType == ApplicationType.XL
                    ? getAttachmentHashGenerator.GenerateHash(new GetAttachmentHashGenerateXlRequest(attachmentId,
                        IdentityService.GetIdentity(), articleId.Value, (int)Infrastructure.Objects.Const.Xl.ObjectType.Article, languageId))
                    : getAttachmentHashGenerator.GenerateHash(
                    new GetAttachmentHashGenerateAltumRequest(attachmentId, IdentityService.GetIdentity(),
                        articleId.Value, (int)Infrastructure.Objects.Const.Altum.ObjectType.Article, languageId));

                // When hash generation fails, the row simply has no CustomerData key. Add throws
                // if the row already has that key.
                if (hashResponse.Success)
                {
                    IDictionary<string, dynamic> value = attachment;
                    value.Add("CustomerData", hashResponse.Hash);
                }
            }

            foreach (var image in items.Set6)
            {
                IDictionary<string, dynamic> value = image;
                // Image rows may come without a FromBinary column, so the key is checked before
                // the indexer is used.
                bool hasFromBinary = value.ContainsKey("FromBinary");

                if (hasFromBinary && image["FromBinary"] != null)
                {
                    image["FromBinary"] = Convert.ToString(image["FromBinary"]);
                }
            }

            // The two additional item sets are formatted with the same display flags and language
            // as the main items.
            FormatAdditionalItemsDisplay(items.Set7, showCode, showImages, showState, languageId, source);
            FormatAdditionalItemsDisplay(items.Set8, showCode, showImages, showState, languageId, source);

            // For any source other than 1, Set2 is returned untouched.
            if (source != 1)
            {
                return items;
            }

            // An empty Set2 gets a blank row so the two settings below have somewhere to go.
            if (items.Set2.Count == 0)
            {
                items.Set2.Add(new Dictionary<string, object>());
            }

            {
                IDictionary<string, dynamic> value = items.Set2[0];
                // Convert.ToByte gives 0 for a missing setting, throws FormatException for
                // non-numeric text and OverflowException above 255. Add throws if the row already
                // has CartCount.
                value.Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
            }

            {
                IDictionary<string, dynamic> value = items.Set2[0];
                // ApplicationId follows the same conversion rules as CartCount and is added to the
                // same first row.
                value.Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
            }

            return items;
        }
    }
}
