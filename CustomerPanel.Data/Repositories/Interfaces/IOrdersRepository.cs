/*
 * Sets out the asynchronous contract for orders. It covers list and pending-list queries, details,
 * removing, closing and confirming orders, closing documents, email parameters, and creating
 * orders from a cart or from API items. Most reads return object or Insight.Database Results sets,
 * so callers must know the set order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Insight.Database;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IOrdersRepository
    {
        /// <summary>
        /// Filters by document text, state and a date range, pages with skip and take, and takes
        /// three flags: getFilter, updateFilter and controlDate.
        /// </summary>
        Task<object> GetOrderList(byte languageId, int customerId, int contactId, string document, int stateId,
            DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate);

        /// <summary>
        /// All eight result sets come back together in one Results value.
        /// </summary>
        Task<Results<object, object, object, object, object, object, object, object>> GetOrderDetails(byte languageId,
            int customerId, int contactId, int orderId);

        Task<bool> RemoveOrder(int customerId, int orderId);

        Task<bool> CloseOrder(int customerId, int orderId);

        Task<object> ConfirmOrder(byte languageId, int customerId, int contactId, int orderId);

        /// <summary>
        /// getDocumentNumber is a flag passed along with the document type and id.
        /// </summary>
        Task<Results<object>> CloseDocument(int customerId, int contactId, byte cartId, int documentTypeId,
            int documentId, bool getDocumentNumber);

        Task<Results<object, object, object>> GetParametersToEmail(byte languageId, int customerId, int contactId,
            int orderId);

        /// <summary>
        /// AddApiOrder takes its items as a four-set Results, but this call takes no items and
        /// returns a RepositoryGenericResponse.
        /// </summary>
        Task<RepositoryGenericResponse> AddOrder(byte languageId, int customerId, int contactId, byte cartId);

        Task<Results<object>> AddApiOrder(byte languageId, int customerId, int contactId, byte cartId,
            Results<object, object, object, object> items);

        Task<IEnumerable<object>> GetStates(byte languageId, bool getDescription);

        Task AddRelatedQuote(int gidNumber, int fromQuote);
        /// <summary>
        /// Takes the same date, paging and flag arguments as GetOrderList, but filters by free
        /// search text instead of a document and a state.
        /// </summary>
        Task<object> GetPendingList(byte languageId, int customerId, int contactId, string searchText, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate);
    }
}
