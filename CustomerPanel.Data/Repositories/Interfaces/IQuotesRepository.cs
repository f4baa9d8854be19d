/*
 * Provides the asynchronous quote queries (list, states, details, dictionary category) and one
 * call that changes a quote's state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Insight.Database;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IQuotesRepository
    {
        /// <summary>
        /// Adds a valid flag to the same state, date, paging and flag arguments that GetOrderList
        /// takes.
        /// </summary>
        Task<object> GetQuoteList(byte languageId, int customerId, int contactId, string document, int stateId,
            bool valid,
            DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter,
            bool controlDate);

        Task<IEnumerable<object>> GetStates(byte languageId, bool getDescription);

        /// <summary>
        /// All six result sets come back together in one Results value.
        /// </summary>
        Task<Results<object, object, object, object, object, object>> GetQuoteDetails(byte languageId, int customerId,
            int contactId, int quoteId);

        Task<IEnumerable<object>> GetDictionaryCategory(byte languageId);

        /// <summary>
        /// reasonForRejectionId is nullable, so a state change can be sent without a reason.
        /// </summary>
        Task<bool> UpdateQuoteState(int customerId, int quoteId, string sourceNumber, short stateId,
            short? reasonForRejectionId);
    }
}
