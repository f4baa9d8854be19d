/*
 * Sends a cart item removal to the database through the connection's RemoveCartItem call and
 * returns the page of cart rows that call yields, reshaped for display. A non-empty filter phrase
 * is first run through a Lucene product search, and the matching ids go to the database call. A
 * search that finds nothing returns an empty result straight away. Configuration values are read
 * and passed along with the language, customer, cart and paging arguments. The returned rows are
 * then trimmed for paging, tagged with the application id, stripped of fields the settings do not
 * ask for, and given culture-formatted prices and stock.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class CartRepositoryXL : CartRepositoryBase
    {
        /// <summary>
        /// skip and take page through the cart rows. The result is an anonymous object: result
        /// holds the three row sets, and ResultMoreThan99 says whether a further page exists.
        /// </summary>
        public override async Task<object> RemoveCartItem(byte languageId, int customerId, int contactId, string filter, byte cartId, int itemId, int skip, int take)
        {
            //Search Engine
            List<ResultIds> ids = new List<ResultIds>();

            var applicationLanguageId = languageId;
            // Both ids go to the database call: the application language id and the ERP language
            // id mapped from it. The application language id is also checked below to choose ANSI
            // conversion.
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)applicationLanguageId);

            if (!string.IsNullOrWhiteSpace(filter))
            {
                int total;
                bool isFiltered;

                // Only Category.Products is searched, and total is not used here. isFiltered tells
                // apart a phrase that was searched with no hits from one that was not searched at
                // all.
                ids = FilterHelper.SearchLucene(filter, Category.Products, out total, out isFiltered);

                // Stops early, before any configuration read or database call, when the search
                // searched the phrase and found nothing. In this case the item is not removed.
                if (isFiltered && ids.Count == 0)
                {
                    return new { result = new EmptyResult(), ResultMoreThan99 = false };
                }
            }

            //Configuration
            var configuration = await GetConfiguration();

            //Precision
            var precision = Convert.ToInt32(configuration["Precision"]);

            //ShowCode
            var showCode = configuration["ShowCode"] != null ? Convert.ToBoolean(configuration["ShowCode"]) : (bool?)null;

            //ShowState
            var showState = configuration["ShowState"] != null ? Convert.ToBoolean(configuration["ShowState"]) : (bool?)null;

            //showImage
            var showImages = configuration["ShowImages"] != null ? Convert.ToBoolean(configuration["ShowImages"]) : (bool?)null;

            //bool calculate discount
            var calculateDiscount = configuration["CalculateDiscount"] != null ? Convert.ToBoolean(configuration["CalculateDiscount"]) : (bool?)null;

            //companyUnitId
            var companyUnitId = configuration["CompanyUnitId"] != null ? Convert.ToInt32(configuration["CompanyUnitId"]) : (int?)null;

            //stockFunctionXl
            var stockFunctionXl = configuration["StockFunctionXl"] != null ? Convert.ToBoolean(configuration["StockFunctionXl"]) : (bool?)null;

            //StockFromWarehouse
            var stockFromWarehouse = configuration["StockFromWarehouse"] != null ? Convert.ToBoolean(configuration["StockFromWarehouse"]) : (bool?)null;

            //WarehouseId
            var warehouseId = Convert.ToInt32(configuration["WarehouseId"]);

            //WarehouseName
            var warehouseName = configuration["WarehouseName"] != null ? configuration["WarehouseName"].ToString() : null;

            //DeliveryCost
            var deliveryCost = configuration["GetDeliveryCost"] != null ? Convert.ToBoolean(configuration["GetDeliveryCost"]) : (bool?)null;

            //OnlyEntirelyCompletion
            var onlyEntirelyCompletion = configuration["OnlyEntirelyCompletion"] != null ? Convert.ToBoolean(configuration["OnlyEntirelyCompletion"]) : (bool?)null;

            //SysCurrency
            var sysCurrency = configuration["SysCurrency"] != null ? configuration["SysCurrency"].ToString() : null;

            //Available present quantity
            var AboveAvailableStockLevel = configuration["AboveAvailableStockLevel"] != null ? Convert.ToInt32(configuration["AboveAvailableStockLevel"]) : (int?)null;

            //Quantity price value
            var quantityPriceValue = Convert.ToInt32(configuration["QuantityPriceValue"]);

            // Arguments are positional, so reordering them silently shifts every value that
            // follows. Both price list numbers are passed as null here. Set1 holds item rows, Set2
            // a single summary row and Set3 amount rows.
            var items = await Manager.Connection.RemoveCartItem(
                        //Search Engine
                        ids,

                        //Language and Customer parameters
                        applicationLanguageId,
                        customerId,
                        contactId,

                        //Cart paramters
                        cartId,
                        itemId,
                        skip,
                        take,

                        //Config parametes
                        erpLanguageId,
                        //productPriceListNo
                        null,
                        //productPriceListNoPromo
                        null,
                        //calculateDiscount
                        calculateDiscount,
                        //companyUnitId
                        companyUnitId,
                        //stockFunctionXl
                        stockFunctionXl,
                        //stockFromWarehouse
                        stockFromWarehouse,
                        //showImage
                        showImages,
                        //warehouseId
                        warehouseId,
                        //warehouseName
                        warehouseName,
                        //sysCurrency
                        sysCurrency,
                        //deliveryCost
                        deliveryCost,
                        //AboveAvailableStockLevel
                        AboveAvailableStockLevel,
                        quantityPriceValue,
                        onlyEntirelyCompletion,
                        600);

            var count = items.Set1.Count;
            // With take 20 and 21 rows in Set1, hasMore is true and the 21st row is dropped, so 20
            // are returned. With exactly 20 rows, hasMore is false and none are dropped.
            var hasMore = count > take;

            //Take n-1 records because we ask for n records to check if the next becth has more results
            if (hasMore) { items.Set1.RemoveAt(count - 1); }

            //If node is empty(no product records) assign an empty Dictionary
            if (items.Set2.Count == 0) { items.Set2.Add(new Model.CartItemDiscount()); }

            //Add appliactionId to result
            ((IDictionary<string, object>)items.Set2[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));

            // The loop below reads .Value of showCode, showImages and showState. If any of them is
            // null at that point, it throws InvalidOperationException.
            await LogMessageThrowExceptionIfRequired(showImages, showCode, showState);
            // Each row is used as a dictionary, so fields can be removed or replaced with strings.
            // Prices use two decimals when precision is 1 and four for any other value. Formats
            // such as n2 follow the current culture, e.g. 1234.5 becomes "1,234.50" under en-US.
            foreach (var result in items.Set1)
            {
                //Delete item code if not requested
                if (showCode.Value == false) { ((IDictionary<string, object>)result).Remove("Code"); }

                //Delete item image if not requested
                if (showImages.Value == false) { ((IDictionary<string, object>)result).Remove("ImageId"); }

                //Format(SubtotalPrice) based on precission
                result["SubtotalPrice"] = precision == 1 ? String.Format("{0:n2}", result["SubtotalPrice"]) : String.Format("{0:n4}", result["SubtotalPrice"]);

                //Format(TotalPrice) based on precission
                result["TotalPrice"] = precision == 1 ? String.Format("{0:n2}", result["TotalPrice"]) : String.Format("{0:n4}", result["TotalPrice"]);

                //Format(SubtotalValue) as locale currency
                result["SubtotalValue"] = String.Format("{0:n2}", result["SubtotalValue"]);

                //Format(TotalValue) as locale currency
                result["TotalValue"] = String.Format("{0:n2}", result["TotalValue"]);

                //Format(Discount) as locale currency
                result["Discount"] = String.Format("{0:n2}", result["Discount"]);

                //Format(Stock) any precision
                if (showState.Value)
                {
                    var stockLevel = Convert.ToDouble(result["StockLevel"].ToString().Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator));

                    if (Convert.ToBoolean(result["IsUnitTotal"]))
                    {
                        // Stock is converted as stockLevel × Denominator ÷ Numerator. For stock
                        // 10, Denominator 1 and Numerator 4, that gives 2.5. When IsUnitTotal is
                        // set, the value is floored to "2". A zero Numerator makes the double
                        // infinite, and Convert.ToDecimal then throws OverflowException.
                        result["StockLevel"] = String.Format("{0}", Math.Floor(Convert.ToDecimal(stockLevel * Convert.ToDouble(result["Denominator"]) / Convert.ToDouble(result["Numerator"]))));
                    }
                    else
                    {
                        // For the same numbers, this branch gives "2.5000", using the culture's
                        // separators.
                        result["StockLevel"] = String.Format("{0:n4}", stockLevel * Convert.ToDouble(result["Denominator"]) / Convert.ToDouble(result["Numerator"]));
                    }
                }
                else
                {
                    //StockLevel information has not been requested
                    ((IDictionary<string, object>)result).Remove("StockLevel");

                    //No need to return measurement unit type
                    ((IDictionary<string, object>)result).Remove("Type");
                }

                //check field 'DefaultUnitNo'
                var defaultUnitNo = Convert.ToInt16(result["DefaultUnitNo"]);
                // This runs after the stock conversion, which still needs Denominator and
                // Numerator. Removing them earlier would make that conversion fail on a missing
                // key.
                if (defaultUnitNo == 0)
                {
                    //No auxiliary unit
                    ((IDictionary<string, object>)result).Remove("AuxiliaryUnit");
                    ((IDictionary<string, object>)result).Remove("Denominator");
                    ((IDictionary<string, object>)result).Remove("Numerator");
                }

                // For Czech and Slovak, text fields are passed through AnsiToUnicode before they
                // are returned.
                if (languageId == (byte)ApplicationLanguage.Czech || languageId == (byte)ApplicationLanguage.Slovak)
                {
                    //Name is in ANSI
                    result["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(result["Name"].ToString());

                    //BasicUnit is in ANSI
                    result["BasicUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(result["BasicUnit"].ToString());

                    // AuxiliaryUnit is converted only for a positive unit number. A zero value
                    // already removed the field, so converting it then would fail on a missing
                    // key.
                    if (defaultUnitNo > 0)
                    {
                        //AuxiliaryUnit is in ANSI
                        result["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(result["AuxiliaryUnit"].ToString());
                    }
                }
            }

            // Set3 amounts follow the same precision rule as item prices. VatValue is always shown
            // with two decimals.
            if (items.Set3.Count > 0)
            {
                foreach (var set in items.Set3)
                {
                    set["NetAmount"] = precision == 1 ? String.Format("{0:n2}", set["NetAmount"]) : String.Format("{0:n4}", set["NetAmount"]);
                    set["GrossAmount"] = precision == 1 ? String.Format("{0:n2}", set["GrossAmount"]) : String.Format("{0:n4}", set["GrossAmount"]);
                    set["VatValue"] = String.Format("{0:n2}", set["VatValue"]);
                }
            }

            // ResultMoreThan99 carries hasMore whatever take is. Set2 now also holds the
            // ApplicationId added above.
            return new
            {
                result = items,
                ResultMoreThan99 = hasMore
            };
        }
    }
}
