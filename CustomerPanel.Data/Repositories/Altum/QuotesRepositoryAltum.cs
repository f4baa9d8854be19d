/*
 * Returns one page of a customer's quotes, optionally narrowed by a full-text search, with each
 * quote's orders nested inside it. The search runs first, and its ids and filtered flag feed a
 * multi-result query scoped to the current identity's customer group. Set1 holds quotes, Set2
 * orders and Set3 the total.
 */
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using CustomerPanel.IndexServiceInterface;
using System;
using System.Collections.Generic;
using Insight.Database;
using System.Dynamic;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class QuotesRepositoryAltum : QuotesRepositoryBase
    {
        public QuotesRepositoryAltum(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager, configurationProvider)
        {
        }

        public override async Task<object> GetQuoteList(byte languageId, int customerId, int contactId, string document, int stateId, bool valid, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
        {
            var filteredDocumentsId = new List<ResultIds>();
            bool isFiltered = false;
            // For a null or blank document no search runs, so an empty id list and isFiltered
            // false reach the query.
            if (!string.IsNullOrWhiteSpace(document))
            {
                int hitTotal;
                // Quotes are searched in the Quotes index category; isFiltered comes back
                // from the search and is passed on to the query.
                filteredDocumentsId = FilterHelper.SearchLucene(document, IndexServiceInterface.Category.Quotes, out hitTotal, out isFiltered);
            }

            // Both dates are cut to midnight, so any time of day in the range is ignored.
            var results = await Manager.Connection.GetQuoteList(filteredDocumentsId, languageId, customerId, stateId, valid, dateFrom.Date, dateTo.Date, skip, take, IdentityService.GetIdentity().CustomerGroupId, isFiltered, 600);

            var total = results.Set1.Count;
            var hasMore = total > take;
            // One row beyond take signals a further page: with take 20 and 21 rows returned,
            // hasMore is true and the 21st row is removed.
            if (hasMore) results.Set1.RemoveAt(total - 1);

            foreach (dynamic row in results.Set1)
            {
                row["orders"] = new List<FastExpando>();

                var orders = new List<dynamic>(results.Set2);
                // An order attaches to a quote when its documentId equals the quote's id, and only
                // its Id and Number are copied.
                foreach (var order in orders.FindAll(x => x["documentId"] == row["id"]))
                {
                    var toInsert = new FastExpando();
                    ((IDictionary<string, object>)toInsert).Add("Id", order["Id"]);
                    ((IDictionary<string, object>)toInsert).Add("Number", order["Number"]);
                    row["orders"].Add(toInsert);
                }
            }

            return
                new
                {
                    collection = results,
                    hasMore,
                    total = results.Set3.Count > 0 ? results.Set3[0]["Number"] : 0
                };
        }
    }
}
