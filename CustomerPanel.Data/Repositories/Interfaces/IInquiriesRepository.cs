/*
 * Provides inquiry data access: filtered paged lists, states, details, updating the description,
 * adding an inquiry for a cart, and removing one, all asynchronous.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CustomerPanel.Data.Infrastructure.Generic.Concrete;
    using Insight.Database;

    public interface IInquiriesRepository
    {
        Task<dynamic> GetInquiryList(byte languageId, int customerId, int contactId, string document,
            int stateId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate);

        Task<IEnumerable<dynamic>> GetStates(byte languageId, bool getDescription);
        Task<Results<dynamic, dynamic>> GetInquiryDetails(byte languageId, int customerId, int inquiryId);
        Task UpdateInquiry(int customerId, int inquiryId, string description);
        /// <summary>
        /// Returns the shared RepositoryGenericResponse rather than dynamic data; cartId is a byte,
        /// as in ICartRepository.
        /// </summary>
        Task<RepositoryGenericResponse> AddInquiry(byte languageId, int customerId, int contactId, byte cartId);
        Task<bool> RemoveInquiry(int customerId, int inquiryId);
    }
}
