/*
 * Groups the asynchronous payment queries: currencies for a customer, a filtered and paged list,
 * and the details of one document.
 */
using System;
using System.Threading.Tasks;
using Insight.Database;
using CustomerPanel.Data.Model;
using System.Collections.Generic;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IPaymentsRepository
    {
        Task<IEnumerable<object>> GetPaymentCurrency(int customerId);

        /// <summary>
        /// The currency filter is an IdText value, and state and payment type are shorts rather
        /// than the int state used by orders.
        /// </summary>
        Task<object> GetPaymentList(byte languageId, int customerId, int contactId, string document,
            IdText currency, short stateId, short paymentTypeId, DateTime dateFrom, DateTime dateTo,
            int skip, int take, bool getFilter, bool updateFilter, bool controlDate);

        /// <summary>
        /// Details are keyed by document type and id and come back as seven result sets.
        /// </summary>
        Task<Results<object, object, object, object, object, object, object>> GetPaymentDetails(byte languageId,
            int customerId, int contactId, int documentTypeId, int documentId);
    }
}
