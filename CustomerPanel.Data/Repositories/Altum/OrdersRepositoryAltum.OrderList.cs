/*
 * Returns one page of a customer's orders. An optional search text is first turned into matching
 * order ids by the full-text index, and those ids go into a database query along with the state,
 * the date range, the paging values, the ERP language and the caller's customer group. The first
 * result set is trimmed to the page size. Each order row then gets the quotes from the second set
 * whose documentId matches its id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using System.Linq;
using CustomerPanel.Data.Security;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Repositories.Altum {
    public partial class OrdersRepositoryAltum : OrdersRepositoryBase {
        public override async Task<object> GetOrderList (byte languageId,
            int customerId, int contactId, string document, int stateId,
            DateTime dateFrom,
            DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate) {
            // Stays empty when no search text is given, and isFiltered stays false.
            var orderIds = new List<ResultIds> ();
            bool isFiltered = false;

            if (!String.IsNullOrWhiteSpace (document)) {
                int searchHits;
                // When a search text is given, matching order ids come from the full-text index;
                // the out flag is passed on to the query as its isFiltered argument.
                orderIds = FilterHelper.SearchLucene (document, Category.Orders, out searchHits, out isFiltered);
            }
            // Only the date parts of dateFrom and dateTo are sent, so any time of day is dropped.
            var result = await Manager.Connection.GetOrderList (orderIds,
                languageId,
                customerId,
                contactId,
                stateId,
                dateFrom.Date,
                dateTo.Date,
                skip,
                take,
                ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId),
                IdentityService.GetIdentity().CustomerGroupId,
                isFiltered,600);

            // hide next-page arrow 
            var resultCount = result.Set1.Count;
            // A row beyond take means another page exists. With take 10 and 11 rows returned, the
            // row at index 10 is removed.
            if (resultCount > take) {
                result.Set1.RemoveAt (resultCount - 1);
            }

            // get quotes for order
            foreach (dynamic row in result.Set1) {
                row["quotes"] = new List<FastExpando> ();
                var quoteRows = new List<dynamic>(result.Set2);
                // The quote rows are copied again for every order, and only those whose documentId
                // equals the order's id are attached.
                foreach (var quoteRow in quoteRows.FindAll(x => x["documentId"] == row["id"]))
                {
                    var quote = new FastExpando();
                    ((IDictionary<string, object>)quote).Add("Id", quoteRow["Id"]);
                    ((IDictionary<string, object>)quote).Add("Number", quoteRow["Number"]);
                    row["quotes"].Add(quote);
                }
            }

            // next uses the count taken before the trim, so it stays true after the extra row is
            // removed.
            return new {
                set1 = result,
                next = resultCount > take
            };
        }

    }
}
