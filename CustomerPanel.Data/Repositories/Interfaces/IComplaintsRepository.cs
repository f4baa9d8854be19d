/*
 * Provides complaint data access: filtered complaint lists, states, articles and purchase
 * documents, complaint details, dictionary categories, and adding a complaint, all asynchronous.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CustomerPanel.Data.Model;
    using Insight.Database;

    public interface IComplaintsRepository
    {
        /// <summary>
        /// Passes getFilter, updateFilter and controlDate as separate switches together with the
        /// date range and skip/take paging.
        /// </summary>
        Task<dynamic> GetComplaintList(byte languageId, int customerId, int contactId, string searchText,
            short statusId,
            DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate);

        Task<IEnumerable<dynamic>> GetStates(byte languageId, int documentTypeId);

        /// <summary>
        /// documentId is nullable, while the date range must always be given.
        /// </summary>
        Task<dynamic> GetArticlesComplaintList(byte languageId, int customerId, string filter, int? documentId,
            DateTime dateFrom,
            DateTime dateTo, int skip, int take);

        Task<dynamic> GetPurchaseDocuments(byte languageId, int customerId, string documentName, DateTime dateFrom,
            DateTime dateTo);

        /// <summary>
        /// Returns six result sets for one complaint.
        /// </summary>
        Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetComplaintDetails(byte languageId,
            int customerId, int contactId, int complaintId);

        Task<Results<dynamic, dynamic>>
            GetItemsComplaint(byte languageId, int customerId, int contactId, List<ItemsComplaint> itemsComplaint);

        Task<IEnumerable<dynamic>> GetDictionaryCategory(byte languageId);

        /// <summary>
        /// Source document type, id and number are all nullable, so the signature allows a
        /// complaint with no source document.
        /// </summary>
        Task<Results<dynamic>>
            AddComplaint(int customerId, int contactId, string sourceNumber, string description,
                int? sourceDocumentTypeId, int? sourceDocumentId, short? sourceDocumentNo, decimal quantity,
                string reason, int request, string additionalInformation, int articleId);
    }
}
