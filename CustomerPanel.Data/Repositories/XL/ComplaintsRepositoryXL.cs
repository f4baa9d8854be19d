/*
 * Runs the XL variant of the complaint queries. Each method reads the current customer's
 * configuration, turns optional settings into nullable flags or numbers, and passes them with the
 * request arguments to database calls on Manager.Connection with a timeout argument of 600. The
 * article list first narrows rows by a full-text search on the filter, then trims the page and
 * converts text columns for two languages. Complaint details nest each row's completion history
 * under it before returning.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.XL
{
    public class ComplaintsRepositoryXL : ComplaintsRepositoryBase
    {
        public ComplaintsRepositoryXL(ISqlConnectionManager manager, Infrastructure.Configuration.Abstract.IConfigurationProvider configurationProvider) : base(manager, configurationProvider)
        {

        }

        /// <summary>
        /// Returns an anonymous object with Result (the query sets, or an EmptyResult) and Hasmore,
        /// so callers can tell if a further page exists.
        /// </summary>
        public override async Task<dynamic> GetArticlesComplaintList(byte languageId, int customerId, string filter, int? documentId, DateTime dateFrom, DateTime dateTo, int skip, int take)
        {
            var ids = new List<ResultIds>();

            // With an empty or whitespace filter no search runs, and the empty ids list goes to
            // the query unchanged.
            if (!String.IsNullOrWhiteSpace(filter))
            {
                int recordsCount; var isFtsUsed = false;
                ids = FilterHelper.SearchLucene(filter, IndexServiceInterface.Category.ArticlesComplaint, out recordsCount, out isFtsUsed);
                // A full-text search that matched nothing ends the call here without touching the
                // database. When full-text search was not used, an empty list is still passed on.
                if (isFtsUsed && ids.Count == 0)
                {
                    return new { Result = new EmptyResult(), Hasmore = false };
                }
            }

            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            var configuration = await GetConfiguration();
            // A missing setting becomes null rather than false, so the query gets a null flag. A
            // present value goes through Convert.ToBoolean, so "true" gives true.
            var showImages = configuration["ShowImages"] != null ? Convert.ToBoolean(configuration["ShowImages"]) : (bool?)null;
            var showCode = configuration["ShowCode"] != null ? Convert.ToBoolean(configuration["ShowCode"]) : (bool?)null;
            var result = await Manager.Connection.GetArticlesComplaintList(ids, customerId, documentId, dateFrom, dateTo, skip, take, erpLanguageId, showImages, showCode, 600);
            var count = result.Set1.Count;
            // More rows than take means another page exists. For example, take 20 with 21 rows
            // returned sets hasmore to true and drops the last row, leaving 20. Exactly 20 rows
            // gives false and nothing is removed.
            var hasmore = count > take;
            if (hasmore)
            {
                result.Set1.RemoveAt(count - 1);
            }

            // Only Russian and Ukrainian results have their Name, AuxiliaryUnit and UnitConversion
            // columns passed through the ANSI-to-Unicode conversion.
            if (languageId == (byte)ApplicationLanguage.Russian || languageId == (byte)ApplicationLanguage.Ukrainian)
            {
                foreach (var item in result.Set1)
                {
                    item["Name"] = AnsiToUnicode.ConvertAnsiToUnicode(item["Name"]);
                    item["AuxiliaryUnit"] = AnsiToUnicode.ConvertAnsiToUnicode(item["AuxiliaryUnit"]);
                    item["UnitConversion"] = AnsiToUnicode.ConvertAnsiToUnicode(item["UnitConversion"]);
                }
            }
            return new { Result = result, Hasmore = hasmore };
        }

        public override async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetComplaintDetails(byte languageId, int customerId, int contactId, int complaintId)
        {
            var configuration = await GetConfiguration();
            var showImages = configuration["ShowImages"] != null ? Convert.ToBoolean(configuration["ShowImages"]) : (bool?)null;
            var showCode = configuration["ShowCode"] != null ? Convert.ToBoolean(configuration["ShowCode"]) : (bool?)null;
            var companyUnitId = configuration["CompanyUnitId"] != null ? Convert.ToInt32(configuration["CompanyUnitId"]) : (int?)null;
            var priceMode = configuration["PriceMode"] != null ? Convert.ToInt32(configuration["PriceMode"]) : (int?)null;
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);

            Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic> result = await Manager.Connection.GetComplaintDetails(languageId, customerId, contactId, complaintId, erpLanguageId, showImages, companyUnitId, showCode, priceMode, 600);
            // Reverses a new list holding Set6's rows, so each FindAll below yields a row's
            // completions in the reverse of the returned order. Set6 itself keeps its order.
            var allCompletions = new List<dynamic>(result.Set6);
            allCompletions.Reverse();
            foreach (var row in result.Set5)
            {
                row["Completion"] = new List<FastExpando>();
                // Reset for every Set5 row, so a -2 entry only affects completions of the same Id.
                var allOperationCompletions = true;
                foreach (var item in allCompletions.FindAll(x => x["Id"] == row["Id"]))
                {
                    // Entries other than -1 are always kept. A -1 entry is kept only until a -2
                    // entry has been seen. For example, OperationIds 5, -1, -2, -1, 7 in reversed
                    // order keep 5, -1, -2 and 7, and drop the second -1.
                    if (item["OperationId"] != -1 || allOperationCompletions)
                    {
                        var element = new FastExpando();
                        ((IDictionary<string, object>)element).Add("OperationId", item["OperationId"]);
                        ((IDictionary<string, object>)element).Add("Date", item["Date"]);
                        ((IDictionary<string, object>)element).Add("State", item["State"]);
                        ((IDictionary<string, object>)element).Add("Name", item["Name"]);
                        ((IDictionary<string, object>)element).Add("Description", item["Description"]);
                        row["Completion"].Add(element);
                    }
                    if (item["OperationId"] == -2)
                    {
                        allOperationCompletions = false;
                    }
                }
            }

            // Set5 rows now carry a Completion list of new FastExpando objects holding copies of
            // five fields from the matching completion rows.
            return result;
        }

        public override async Task<Results<dynamic>> AddComplaint(int customerId, int contactId, string sourceNumber, string description, int? sourceDocumentTypeId, int? sourceDocumentId, short? sourceDocumentNo, decimal quantity, string reason, int request, string additionalInformation, int articleId)
        {
            var configuration = await GetConfiguration();
            // ForeignPrefix is sent in its string form as the last data argument of the insert.
            var result = await Manager.Connection.AddComplaint(customerId, contactId, sourceNumber, description, sourceDocumentTypeId, sourceDocumentId, sourceDocumentNo, quantity, reason, request, additionalInformation, articleId, (configuration["ForeignPrefix"]).ToString(), 600);
            return result;
        }

        public override async Task<Results<dynamic, dynamic>> GetItemsComplaint(byte languageId, int customerId, int contactId, List<ItemsComplaint> itemsComplaint)
        {
            var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId);
            var configuration = await GetConfiguration();
            var showImages = configuration["ShowImages"] != null ? Convert.ToBoolean(configuration["ShowImages"]) : (bool?)null;
            var showCode = configuration["ShowCode"] != null ? Convert.ToBoolean(configuration["ShowCode"]) : (bool?)null;
            var priceMode = configuration["PriceMode"] != null ? Convert.ToInt32(configuration["PriceMode"]) : (int?)null;
            // Convert.ToInt32 turns a null Precision into 0, so this value is never null, unlike
            // the settings above it.
            var precision = Convert.ToInt32(configuration["Precision"]);
            var sysCurrency = configuration["SysCurrency"] != null ? configuration["SysCurrency"].ToString() : null;
            var result = await Manager.Connection.GetItemsComplaint(languageId, customerId, contactId, itemsComplaint, erpLanguageId, showImages, showCode, priceMode, precision, sysCurrency, 600);
            return result;

        }

        /// <summary>
        /// Looks up the configuration by the customer id of the current identity, so results follow
        /// the logged-in customer's settings on each call.
        /// </summary>
        protected override async Task<System.Collections.Generic.IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId));
        }

    }
}
