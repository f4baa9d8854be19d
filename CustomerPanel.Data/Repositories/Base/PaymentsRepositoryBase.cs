/*
 * Data access for payments. GetPaymentList can narrow the rows with a full-text search before the
 * database query, then cuts the result to one page and reports whether more rows exist.
 * GetPaymentCurrency forwards straight to the connection. Subclasses supply payment details and
 * configuration through the configuration provider and attachment hash generator stored by the
 * constructor.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.IndexServiceInterface;
using System;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class PaymentsRepositoryBase : RepositoryBase, IPaymentsRepository
    {
        protected readonly IConfigurationProvider _configurationProvider;

        protected readonly IGetAttachmentHashGenerator _getAttachmentHashGenerator;

        public abstract Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetPaymentDetails(byte languageId, int customerId, int contactId, int documentTypeId, int documentId);

        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

        public PaymentsRepositoryBase(ISqlConnectionManager manager, IGetAttachmentHashGenerator getAttachmentHashGenerator, IConfigurationProvider configurationProvider)
            : base(manager)
        {
            _getAttachmentHashGenerator = getAttachmentHashGenerator;
            _configurationProvider = configurationProvider;
        }

        public virtual async Task<IEnumerable<dynamic>> GetPaymentCurrency(int customerId)
        {
            return await Manager.Connection.GetPaymentCurrency(customerId);
        }

        public virtual async Task<dynamic> GetPaymentList(byte languageId, int customerId, int contactId, string document, IdText currency, short stateId, short paymentTypeId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
        {
            var searchIds = new List<ResultIds>();
            // Stays false when no search runs; otherwise the flag from the search is passed on to
            // the query as isFiltered.
            var isFiltered = false;
            if (!string.IsNullOrWhiteSpace(document))
            {
                int totalFinded;
                // An empty search result does not end the call early here; the query still runs
                // and receives the search's isFiltered flag.
                searchIds = FilterHelper.SearchLucene(document, Category.Payments, out totalFinded, out isFiltered);
            }

            // currency must not be null, because its Text is read here; the query also gets the
            // ERP language id mapped from languageId.
            var payments = await Manager.Connection.GetPaymentList(searchIds, languageId, customerId, currency.Text, stateId, paymentTypeId, dateFrom, dateTo, skip, take, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId), isFiltered: isFiltered);

            var count = payments.Set1.Count;
            // The page is cut the same way as the order list: e.g. with take 10 and 11 rows
            // returned, the 11th row is removed and canGetMore is true.
            var canGetMore = count > take;
            if (canGetMore) payments.Set1.RemoveAt(count - 1);

            return new { Result = payments, CanGetMore = canGetMore };
        }
    }
}
