/*
 * Data access for customer orders through Manager.Connection. GetOrderList can first narrow the
 * rows with a full-text search, then pages them and nests each order's related quotes under it.
 * Most other public members pass their arguments straight to a connection call.
 * GetParametersToEmail and GetStates also supply the order document type, and GetParametersToEmail
 * maps the application language to an ERP language id. Subclasses implement details, confirmation,
 * adding orders, the pending list and configuration, using the cart repository, configuration
 * provider and attachment hash generator that the constructor keeps in protected fields.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class OrdersRepositoryBase : RepositoryBase, IOrdersRepository
    {
        protected readonly ICartRepository _cartRepository;

        protected readonly IConfigurationProvider _configurationProvider;

        protected readonly IGetAttachmentHashGenerator _getAttachmentHashGenerator;

        public abstract Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetOrderDetails(byte languageId, int customerId, int contactId, int orderId);

        public abstract Task<dynamic> ConfirmOrder(byte languageId, int customerId, int contactId, int orderId);

        protected abstract Task<Results<dynamic, dynamic, dynamic, dynamic>> AddOrderOrGetApiParameters(byte languageId, int customerId, int contactId, byte cartId, IReadOnlyDictionary<string, object> configuration = null);

        public abstract Task<RepositoryGenericResponse> AddOrder(byte languageId, int customerId, int contactId, byte cartId);

        public abstract Task<dynamic> GetPendingList(byte languageId, int customerId, int contactId, string searchText, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate);

        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

        public OrdersRepositoryBase(ISqlConnectionManager manager, ICartRepository cartRepository, IConfigurationProvider configurationProvider, IGetAttachmentHashGenerator getAttachmentHashGenerator)
            : base(manager)
        {
            _cartRepository = cartRepository;
            _configurationProvider = configurationProvider;
            _getAttachmentHashGenerator = getAttachmentHashGenerator;
        }

        public virtual async Task<dynamic> GetOrderList(byte languageId, int customerId, int contactId, string document, int stateId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
        {
            // Starts empty, so when no document text is given the query receives an empty id list.
            var searchIds = new List<ResultIds>();

            if (!string.IsNullOrWhiteSpace(document))
            {
                int totalFinded;
                bool isFiltered;
                // The out flag tells whether a search actually ran, as opposed to merely returning
                // no ids.
                searchIds = FilterHelper.SearchLucene(document, Category.Orders, out totalFinded, out isFiltered);

                // A search that ran and found no hits returns an empty result with no further
                // pages rather than querying the database.
                if (isFiltered && searchIds.Count == 0) 
                    return new { EmptyResult = new EmptyResult(), CanGetMore = false };
            }

            // Query results come back as sets: Set1 holds the order rows and Set3 holds quote rows
            // linked to orders.
            var orders = await Manager.Connection.GetOrderList(searchIds, languageId, customerId, contactId, stateId, dateFrom, dateTo, skip, take);

            var count = orders.Set1.Count;
            // More pages exist only when more than take rows came back; e.g. with take 20 and 21
            // rows, canGetMore is true and the 21st row is removed, leaving 20, while 20 or fewer
            // rows are kept as they are.
            var canGetMore = count > take;
            if (canGetMore) orders.Set1.RemoveAt(count - 1);
            // Quotes are copied to a separate list so Set3 can be cleared below without losing the
            // rows that get nested.
            var quotes = new List<dynamic>(orders.Set3);

            foreach (dynamic row in orders.Set1)
            {
                row["Quotes"] = new List<FastExpando>();
                // Links quotes to an order by DocumentId equal to the order's Id; an order with no
                // matching quote keeps an empty Quotes list.
                foreach (var quoteRow in quotes.FindAll(x => x["DocumentId"] == row["Id"]))
                {
                    // Each nested entry carries only the quote's Id and Number.
                    var quoteEntry = new FastExpando();
                    ((IDictionary<string, object>)quoteEntry).Add("Id", quoteRow["Id"]);
                    ((IDictionary<string, object>)quoteEntry).Add("Number", quoteRow["Number"]);
                    row["Quotes"].Add(quoteEntry);
                }
            }

            // Cleared after nesting so the quotes are not returned a second time as a flat set.
            orders.Set3.Clear();

            return new { Result = orders, CanGetMore = canGetMore };
        }

        public virtual async Task<bool> RemoveOrder(int customerId, int orderId)
        {
            return await Manager.Connection.RemoveOrder(customerId, orderId);
        }

        public virtual async Task<bool> CloseOrder(int customerId, int orderId)
        {
            return await Manager.Connection.CloseOrder(customerId, orderId);
        }

        public virtual async Task<Results<dynamic>> CloseDocument(int customerId, int contactId, byte cartId, int documentTypeId, int documentId, bool getDocumentNumber)
        {
            return await Manager.Connection.CloseDocument(customerId, contactId, cartId, documentTypeId, documentId, getDocumentNumber);
        }

        public virtual async Task<Results<dynamic, dynamic, dynamic>> GetParametersToEmail(byte languageId, int customerId, int contactId, int orderId)
        {
            // The email parameters query takes both the application language id and the matching
            // ERP language id.
            return await Manager.Connection.GetParametersToEmail(languageId, customerId, contactId, Dictionary.OrderType, orderId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId));
        }

        public virtual async Task<Results<dynamic>> AddApiOrder(byte languageId, int customerId, int contactId, byte cartId, Results<dynamic, dynamic, dynamic, dynamic> items)
        {
            return null;
        }

        public virtual async Task<IEnumerable<dynamic>> GetStates(byte languageId, bool getDescription)
        {
            // States are requested for the order document type only.
            return await Manager.Connection.GetStates(languageId, Dictionary.OrderType, getDescription);
        }

        public virtual async Task AddRelatedQuote(int gidNumber, int fromQuote)
        {
            await Manager.Connection.AddRelatedQuote(gidNumber, fromQuote);
        }
    }
}
