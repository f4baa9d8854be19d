/*
 * Lists a customer's pending orders, confirms an order and gathers the arguments for adding an
 * order, all through calls on Manager.Connection driven by per-customer configuration entries.
 * GetPendingList can save the current search criteria as a serialized filter profile and can load
 * a saved profile that then replaces the arguments. It narrows the list with full-text searches
 * over articles and documents, then pages the database rows. AddOrderOrGetApiParameters and
 * ConfirmOrder turn nullable configuration entries into typed arguments, and ConfirmOrder checks
 * the credit limit before confirming. Every configuration lookup goes through GetConfiguration,
 * which keys on the current identity.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace CustomerPanel.Data.Repositories.XL
{
    public partial class OrdersRepositoryXL : OrdersRepositoryBase
    {
        #region Public methods

        /// <summary>
        /// Saving the filter runs before loading it, so when both flags are set the loaded profile,
        /// not the arguments, decides the criteria. The result is an anonymous object with Results
        /// and HasMoreRows. It also carries Filter only when a profile was actually loaded.
        /// </summary>
        public override async Task<Object> GetPendingList(Byte languageId, Int32 customerId, Int32 contactId, String searchText,
            DateTime dateFrom, DateTime dateTo, Int32 skip, Int32 take, Boolean getFilter, Boolean updateFilter, Boolean controlDate)
        {
            // Stays at its defaults unless a saved profile is loaded into it. When updateFilter is
            // set it is filled only so it can be serialized.
            PendingFilter filter = new PendingFilter();

            if (updateFilter)
            {
                filter.SearchText = searchText;
                filter.DateFrom = dateFrom;
                filter.DateTo = dateTo;

                XDocument filterXml = new XDocument();
                using (XmlWriter writer = filterXml.CreateWriter())
                {
                    // The XML written here is read back at the load step with a
                    // DataContractSerializer for the same type, so the PendingFilter contract must
                    // stay readable by both.
                    DataContractSerializer serializer = new DataContractSerializer(filter.GetType());
                    serializer.WriteObject(writer, filter);
                }

                // Saved under the pending-list page key, the same key the load step below reads.
                await Manager.Connection.AddFilterProfile(null, customerId, contactId, (byte)Page.PendingList, String.Empty, filterXml);
            }

            if (getFilter)
            {
                // pobranie filtra z tabeli tymczasowej                    
                Results<dynamic> filterProfile = await Manager.Connection.GetFilterProfile(languageId, customerId, contactId, (byte)Page.PendingList, null, controlDate, null);
                // With no saved profile, getFilter is cleared so the result leaves out Filter, and
                // the caller's own searchText and dates stay in effect.
                if (filterProfile.Set1.Count > 0)
                {
                    // Only the Filter column of the first returned row is deserialized; any
                    // further rows are ignored.
                    using (XmlReader reader = XmlReader.Create(new StringReader(filterProfile.Set1[0].Filter)))
                    {
                        DataContractSerializer ser = new DataContractSerializer(typeof(PendingFilter));
                        filter = (PendingFilter)ser.ReadObject(reader);
                        searchText = filter.SearchText;
                        dateFrom = filter.DateFrom;
                        dateTo = filter.DateTo;
                    }
                }
                else
                    getFilter = false;
            }

            // Both lists stay empty when searchText is blank, which is how the query is told that
            // no search ran.
            List<IndexServiceInterface.ResultIds> artIds = new List<IndexServiceInterface.ResultIds>();
            List<IndexServiceInterface.ResultIds> docIds = new List<IndexServiceInterface.ResultIds>();


            if (!String.IsNullOrWhiteSpace(searchText))
            {
                int articleTotal;
                int documentTotal;
                Boolean documentsFiltered;
                Boolean articlesFiltered;

                artIds = FilterHelper.SearchLucene(searchText, IndexServiceInterface.Category.Products, out articleTotal, out articlesFiltered);
                // The document search takes articleTotal produced by the article search, so the
                // article search must run first.
                docIds = FilterHelper.SearchLucene(searchText, IndexServiceInterface.Category.Orders, articleTotal, out documentTotal, out documentsFiltered);

                // Both searches were applied and both found nothing, so no row can match. An empty
                // result is returned without querying the database, still carrying the loaded
                // filter when there is one.
                if (articlesFiltered && artIds.Count == 0 && documentsFiltered && docIds.Count == 0)
                {
                    if (getFilter)
                        return new { Results = new EmptyResult(), HasMoreRows = false, Filter = filter };
                    else
                        return new { Results = new EmptyResult(), HasMoreRows = false };
                }

                // A single (-1, -1) id marks "searched, nothing found" so the list is not empty
                // like the no-search case. For example, if articles are filtered with no hits and
                // documents return 3 ids, artIds becomes [(-1, -1)] and docIds keeps its 3 ids.
                if (articlesFiltered && artIds.Count == 0)
                {
                    artIds.Add(new IndexServiceInterface.ResultIds(-1, -1));
                }

                if (documentsFiltered && docIds.Count == 0)
                {
                    docIds.Add(new IndexServiceInterface.ResultIds(-1, -1));
                }
            }

            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            IReadOnlyDictionary<string, object> configuration = await GetConfiguration();
            Boolean? showCode;

            // A null entry is passed on as null rather than converted, because
            // Convert.ToBoolean(null) would yield false.
            if (configuration["ShowCode"] == null)
            {
                showCode = null;
            }
            else
            {
                showCode = Convert.ToBoolean(configuration["ShowCode"]);
            }

            Boolean? showImages;

            if (configuration["ShowImages"] == null)
            {
                showImages = null;
            }
            else
            {
                showImages = Convert.ToBoolean(configuration["ShowImages"]);
            }

            var results = await Manager.Connection.GetPendingList(
                artIds,
                docIds,
                languageId,
                customerId,
                dateFrom,
                dateTo,
                skip,
                take,
                null,
                erpLanguageId,
                showImages,
                showCode
            );

            var listCount = results.Set1.Count;
            // The query is expected to return up to take + 1 rows. For example, with take = 20 and
            // 21 rows returned, hasMoreRows is true and the extra row is dropped, leaving 20.
            var hasMoreRows = listCount > take;

            if (hasMoreRows)
            {
                // last element is just to check whether more rows exists but limits only [take] elements and must be removed
                results.Set1.RemoveAt(listCount - 1);
            }

            // The predicate does not look at the row, so either every row's Name is converted
            // (Polish or English) or none is.
            foreach (var row in results.Set1.Where(row => languageId == (Byte)ApplicationLanguage.Polish || languageId == (Byte)ApplicationLanguage.English))
            {
                row["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(row["Name"]);
            }

            if (getFilter)
                return new { Results = results, HasMoreRows = hasMoreRows, Filter = filter };
            else
                return new { Results = results, HasMoreRows = hasMoreRows };
        }

        /// <summary>
        /// Callers must pass configuration despite the null default, since it is indexed with no
        /// null check. Each nullable entry stays null when unset and is otherwise converted, and
        /// the values are passed positionally to the connection call.
        /// </summary>
        protected override async Task<Results<Object, Object, Object, Object>> AddOrderOrGetApiParameters(Byte languageId, Int32 customerId, Int32 contactId, Byte cartId,
            IReadOnlyDictionary<string, object> configuration = null)
        {
            int? erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            Int32? supportProcess;
            if (configuration["WFL_SupportProcesses"] == null)
            {
                supportProcess = null;
            }
            else
            {
                supportProcess = Convert.ToInt32(configuration["WFL_SupportProcesses"]);
            }

            // "SysCurrency"  "Waluta systemowa"
            //  wartosc string

            string sysCurrency = configuration["SysCurrency"] != null ? configuration["SysCurrency"].ToString() : null;

            Int32? withoutKgo;
            if (configuration["WithoutKgo"] == null)
            {
                withoutKgo = null;
            }
            else
            {
                withoutKgo = Convert.ToInt32(configuration["WithoutKgo"]);
            }


            Boolean? wgKartyKnt;
            if (configuration["SeriaWgKartyKnt"] == null)
            {
                wgKartyKnt = null;
            }
            else
            {
                wgKartyKnt = Convert.ToBoolean(configuration["SeriaWgKartyKnt"]);
            }

            Boolean? stockFromWarehouse;
            if (configuration["StockFromWarehouse"] == null)
            {
                stockFromWarehouse = null;
            }
            else
            {
                stockFromWarehouse = Convert.ToBoolean(configuration["StockFromWarehouse"]);
            }


            Int32? aboveAvailableStockLevel;
            if (configuration["AboveAvailableStockLevel"] == null)
            {
                aboveAvailableStockLevel = null;
            }
            else
            {
                aboveAvailableStockLevel = Convert.ToInt32(configuration["AboveAvailableStockLevel"]);
            }

            // Unlike the other entries, this one is converted directly, so a null entry becomes
            // false rather than null.
            Boolean isReverseCharge = Convert.ToBoolean(configuration["IsReverseCharge"]);

            Int32? companyUnitId;
            if (configuration["CompanyUnitId"] == null)
            {
                companyUnitId = null;
            }
            else
            {
                companyUnitId = Convert.ToInt32(configuration["CompanyUnitId"]);
            }

            Int32? courseNumber;
            if (configuration["CourseNumber"] == null)
            {
                courseNumber = null;
            }
            else
            {
                courseNumber = Convert.ToInt32(configuration["CourseNumber"]);
            }

            Boolean? onlyEntirelyCompletion;
            if (configuration["OnlyEntirelyCompletion"] == null)
            {
                onlyEntirelyCompletion = null;
            }
            else
            {
                onlyEntirelyCompletion = Convert.ToBoolean(configuration["OnlyEntirelyCompletion"]);
            }

            Int32? warehouseId;
            if (configuration["WarehouseId"] == null)
            {
                warehouseId = null;
            }
            else
            {
                warehouseId = Convert.ToInt32(configuration["WarehouseId"]);
            }

            // Arguments are positional. stockFromWarehouse is passed before wgKartyKnt even though
            // they are read in the opposite order, so this order must match the connection
            // method's parameters.
            var results = await Manager.Connection.AddOrderOrGetApiParameters(customerId, contactId, cartId, erpLanguageId, null,
                supportProcess, sysCurrency, withoutKgo, stockFromWarehouse, wgKartyKnt, aboveAvailableStockLevel, isReverseCharge, companyUnitId, courseNumber,
                onlyEntirelyCompletion, warehouseId);

            return results;
        }

        /// <summary>
        /// In demo mode the order is left untouched and a localized error is returned. Otherwise
        /// the credit limit is read first and the order is confirmed only if the limit allows it.
        /// Any exception is logged and returned as an error object instead of being thrown.
        /// </summary>
        public override async Task<Object> ConfirmOrder(Byte languageId, Int32 customerId, Int32 contactId, Int32 orderId)
        {
            String errorMessage;

            if (LicenseHelper.Demo)
            {
                // komunikat zaczytywany z zasobow
                errorMessage = await Manager.Connection.ExecuteScalarSqlAsync<String>("select CustomerPanel.GetResource(" + languageId + ", 'DemoMode')");
                Logger.Log(errorMessage, true);
                return new { error = new ErrorMessage(errorMessage, true) };
            }

            try
            {
                var configuration = await GetConfiguration();
                Int32? supportProcess = configuration["WFL_SupportProcesses"] == null ? (Int32?)null : Convert.ToInt32(configuration["WFL_SupportProcesses"]);
                Boolean? stockFromWarehouse = configuration["StockFromWarehouse"] == null ? (Boolean?)null : Convert.ToBoolean(configuration["StockFromWarehouse"]);

                string sysCurrency = configuration["SysCurrency"] != null ? configuration["SysCurrency"].ToString() : null;

                dynamic creditLimitResults = await Manager.Connection.GetCreditLimitProperties(customerId, contactId, sysCurrency);

                // These dynamic conversions throw at run time if a value is missing or has the
                // wrong type, and the catch below turns that into an error result.
                bool exceededCreditLimit = creditLimitResults["ExceededCreditLimit"];
                int creditLimitMode = creditLimitResults["CreditLimitMode"];

                Boolean orderConfirmed = false;
                // Only mode 0 combined with an exceeded limit blocks confirmation. For example,
                // mode 0 with an exceeded limit gives confirmed = false, while mode 1 with an
                // exceeded limit still confirms and sets confirmWarning.
                if (creditLimitMode != 0 || exceededCreditLimit == false)
                {

                    orderConfirmed = await Manager.Connection.ConfirmOrder(customerId, contactId, orderId, supportProcess, stockFromWarehouse);
                }

                // confirmWarning always equals exceededCreditLimit, so a confirmed order can still
                // carry a warning.
                return new
                {
                    confirmed = orderConfirmed,
                    exceededCreditLimit = exceededCreditLimit,
                    confirmWarning = exceededCreditLimit
                };
            }
            catch (Exception ex)
            {
                Logger.Log(ex, true);
                return new { error = new ErrorMessage(ex.Message, false) };
            }
        }

        #endregion

        #region Overrided methods

        /// <summary>
        /// The lookup keys on the customer of the current identity, not on the customerId passed to
        /// the public methods, so configuration follows the signed-in user.
        /// </summary>
        protected async override Task<IReadOnlyDictionary<String, Object>> GetConfiguration()
        {
            CpIdentity identity = IdentityService.GetIdentity();

            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, null));
        }

        #endregion
    }
}
