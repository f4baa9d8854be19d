/*
 * Builds the cart detail view for one customer's cart. It optionally narrows products with a
 * full-text filter and reads display, stock and pricing settings from configuration. It then loads
 * cart rows and summary sets in one database call and turns each row into display strings. Rows
 * are dynamic dictionaries, so columns that configuration hides are removed outright rather than
 * blanked. If more than take rows come back, the last row is dropped and HasMore is set.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.IndexServiceInterface;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class CartRepositoryXL : CartRepositoryBase
    {
        /// <summary>
        /// Returns an anonymous object: the full result-set group plus a flag telling the caller
        /// whether another page exists.
        /// </summary>
        public override async Task<Object> GetCartDetails(byte languageId, int customerId, int contactId, string filter, byte cartId, byte selectedDocument, bool onlyItems, int skip, int take)
        {
            List<ResultIds> ids = new List<ResultIds>();

            if (!string.IsNullOrWhiteSpace(filter))
            {
                // An empty id list is also what goes to the query when no filter is given, so a
                // search that ran but matched nothing needs an impossible id here to yield no
                // products instead of all of them.
                ids = FilterHelper.SearchLucene(filter, Category.Products, out Int32 totalHitsFilter, out Boolean isFiltered);

                //jeżeli nic nie znalazło to wstawiamy żeby wyszukało -1
                if (isFiltered && ids.Count == 0)
                    ids.Add(new ResultIds(-1, -1));
            }

            // A selectedDocument of 0 picks the sales order type; any other value picks the
            // inquiry type.
            Int32 documentType = selectedDocument == 0 ? Dictionary.SalesOrderType : Dictionary.InquiryType;
            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);
            IReadOnlyDictionary<String, Object> config = await GetConfiguration();

            // Nullable settings stay null when their config value is null. Precision, WarehouseId
            // and QuantityPriceValue go straight through Convert.ToInt32, which turns a null into
            // 0.
            bool? calculateDiscount = config["CalculateDiscount"] == null ? (bool?)null : Convert.ToBoolean(config["CalculateDiscount"]);
            int? companyUnitId = config["CompanyUnitId"] == null ? (int?)null : Convert.ToInt32(config["CompanyUnitId"]);
            bool? stockFunctionXL = config["StockFunctionXl"] == null ? (bool?)null : Convert.ToBoolean(config["StockFunctionXl"]);
            bool? stockFromWarehouse = config["StockFromWarehouse"] == null ? (bool?)null : Convert.ToBoolean(config["StockFromWarehouse"]);
            Int32 precision = Convert.ToInt32(config["Precision"]);
            bool? showCode = config["ShowCode"] == null ? (bool?)null : Convert.ToBoolean(config["ShowCode"]);
            bool? showState = config["ShowState"] == null ? (bool?)null : Convert.ToBoolean(config["ShowState"]);
            bool? showImages = config["ShowImages"] == null ? (bool?)null : Convert.ToBoolean(config["ShowImages"]);
            Int32 warehouseId = Convert.ToInt32(config["WarehouseId"]);
            string warehouseName = config["WarehouseName"] != null ? config["WarehouseName"].ToString() : null;
            bool? getDeliveryCost = config["GetDeliveryCost"] == null ? (bool?)null : Convert.ToBoolean(config["GetDeliveryCost"]);
            String sysCurrency = config["SysCurrency"] != null ? config["SysCurrency"].ToString() : null;
            int? aboveAvailableStockLevel = config["AboveAvailableStockLevel"] == null ? (int?)null : Convert.ToInt32(config["AboveAvailableStockLevel"]);
            int quantityPriceValue = Convert.ToInt32(config["QuantityPriceValue"]);
            bool? onlyEntirelyCompletion = config["OnlyEntirelyCompletion"] == null ? (bool?)null : Convert.ToBoolean(config["OnlyEntirelyCompletion"]);

            var items = await Manager.Connection.GetCartDetails(
                ids,
                languageId,
                customerId,
                contactId,
                documentType,
                cartId,
                onlyItems,
                skip,
                take,
                erpLanguageId,
                null,
                calculateDiscount,
                null,
                companyUnitId,
                stockFunctionXL,
                stockFromWarehouse,
                showImages,
                warehouseId,
                warehouseName,
                sysCurrency,
                getDeliveryCost,
                aboveAvailableStockLevel,
                quantityPriceValue,
                onlyEntirelyCompletion,
                600);

            // For example, with take 20 and 21 rows returned, hasMore is true and row 21 is
            // removed, leaving exactly 20.
            var total = items.Set1.Count;
            bool hasMore = total > take;

            if (hasMore)
                items.Set1.RemoveAt(total-1);

            // This guarantees that Set2[0] exists for the ApplicationId entry added on the next
            // line.
            if (items.Set2.Count == 0)
                items.Set2.Add(new Model.CartItemDiscount());

            // ReSharper disable once PossibleNullReferenceException
            ((IDictionary<String, Object>)items.Set2[0]).Add("ApplicationId", Convert.ToByte(System.Configuration.ConfigurationManager.AppSettings["ApplicationId"]));

            // This runs before the loop, which reads .Value on showImages, showCode and showState,
            // so all three must be non-null by then.
            await LogMessageThrowExceptionIfRequired(showImages, showCode, showState);

            foreach (var item in items.Set1)
            {
                if (!showCode.Value)
                    ((IDictionary<String, Object>)item).Remove("Code");

                if (!showImages.Value)
                    ((IDictionary<String, Object>)item).Remove("ImageId");

                // A precision of 1 gives two decimals and any other value gives four. For example,
                // 12.5 becomes "12.50" or "12.5000", with the current culture's separators.
                item["SubtotalPrice"] = precision != 1 ? String.Format("{0:n4}", item["SubtotalPrice"]) : String.Format("{0:n2}", item["SubtotalPrice"]);
                item["TotalPrice"] = precision != 1 ? String.Format("{0:n4}", item["TotalPrice"]) : String.Format("{0:n2}", item["TotalPrice"]);
                item["SubtotalValue"] = String.Format("{0:n2}", item["SubtotalValue"]);
                item["TotalValue"] = String.Format("{0:n2}", item["TotalValue"]);

                // When discounts are not allowed, Discount is the integer 0 rather than a
                // formatted string.
                if (Convert.ToBoolean(item["DiscountAllowed"]))
                    item["Discount"] = String.Format("{0:n2}", item["Discount"]);
                else
                    item["Discount"] = 0;

                // Whole-unit items use n0, which rounds: 3.6 shows as "4". Other items show four
                // decimals.
                item["Quantity"] = Convert.ToByte(item["IsUnitTotal"]) != 1 ? String.Format("{0:n4}", item["Quantity"]) : String.Format("{0:n0}", item["Quantity"]);

                // Stock is converted into the item's unit as stock × Denominator / Numerator. For
                // example, stock 10 with denominator 1 and numerator 4 gives 2.5, shown as "2" for
                // whole units (floored) or "2.5000" otherwise. When stock is hidden, Type is
                // removed along with StockLevel.
                if (showState.Value)
                {
                    var stockLevel = Convert.ToDouble(item["StockLevel"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                    // ReSharper disable once PossibleNullReferenceException
                    item["StockLevel"] = !Convert.ToBoolean(item["IsUnitTotal"]) ? String.Format("{0:n4}", stockLevel*Convert.ToDouble(item["Denominator"])/Convert.ToDouble(item["Numerator"])) : String.Format("{0}", Math.Floor(Convert.ToDecimal(stockLevel*Convert.ToDouble(item["Denominator"])/Convert.ToDouble(item["Numerator"]))));
                }
                else
                {
                    ((IDictionary<String, Object>)item).Remove("StockLevel");
                    ((IDictionary<String, Object>)item).Remove("Type");
                }

                // A value of 0 removes the auxiliary-unit columns. The Czech/Slovak branch
                // converts AuxiliaryUnit only when the value is above 0, so it never reads a
                // removed key. A negative value keeps the columns but skips their conversion.
                Int16 defaultUnitNo = Convert.ToInt16(item["DefaultUnitNo"]);

                if (defaultUnitNo == 0)
                {
                    ((IDictionary<String, Object>)item).Remove("AuxiliaryUnit");
                    ((IDictionary<String, Object>)item).Remove("Denominator");
                    ((IDictionary<String, Object>)item).Remove("Numerator");
                }

                // For these two languages, Name, BasicUnit and, when present, AuxiliaryUnit are
                // passed through the ANSI-to-Unicode conversion before display.
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Name"].ToString());
                    item["BasicUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["BasicUnit"].ToString());

                    if (defaultUnitNo > 0)
                        item["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["AuxiliaryUnit"].ToString());
                }
            }

            // Set5 amounts follow the same precision rule as row prices. VatValue is always shown
            // with two decimals.
            if (items.Set5.Count > 0)
            {
                foreach (var set5 in items.Set5)
                {
                    set5["NetAmount"] = precision != 1 ? string.Format("{0:n4}", set5["NetAmount"]) : string.Format("{0:n2}", set5["NetAmount"]);
                    set5["GrossAmount"] = precision != 1 ? string.Format("{0:n4}", set5["GrossAmount"]) : string.Format("{0:n2}", set5["GrossAmount"]);
                    set5["VatValue"] = String.Format("{0:n2}", set5["VatValue"]);
                }
            }

            // The Set1 property holds the whole items object with all its sets, not only the row
            // list.
            return new { Set1 = items, HasMore = hasMore };
        }
    }
}
