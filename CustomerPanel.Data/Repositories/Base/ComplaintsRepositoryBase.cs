/*
 * Complaint data access that sends each request to the database through the base class's
 * connection manager and returns the rows as dynamic results. Free-text filters first go through
 * FilterHelper.SearchLucene, and the matching ids plus the search's success flag are passed to the
 * query. GetComplaintList pages by reading one row more than requested, then moves the second
 * result set's source documents under their complaints. Several methods turn the application
 * language into an ERP language id through ActiveLanguagesHolder before querying.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class ComplaintsRepositoryBase : RepositoryBase, IComplaintsRepository
    {
        protected readonly IConfigurationProvider _configurationProvider;

        public ComplaintsRepositoryBase(ISqlConnectionManager manager, IConfigurationProvider configurationProvider)
            : base(manager)
        {
            _configurationProvider = configurationProvider;
        }

        /// <summary>
        /// Derived classes supply the configuration dictionary; no method in this class calls it.
        /// </summary>
        protected abstract Task<IReadOnlyDictionary<string, Object>> GetConfiguration();

        public async virtual Task<dynamic> GetComplaintList(byte languageId, int customerId, int contactId, string searchText, short statusId,
                                                   DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
        {
            // Starts empty, so when there is no search text the query gets an empty id list.
            List<ResultIds> results = new List<ResultIds>();
            // Stays false when no search runs; it is passed to the query together with the id
            // list.
            bool searchSuccess = false;

            if (!String.IsNullOrWhiteSpace(searchText))
            {
                int luceneCount;
                results = FilterHelper.SearchLucene(searchText, Category.Complaints, out luceneCount, out searchSuccess);
            }

            Results<dynamic, dynamic, dynamic> complaints = await Manager.Connection.GetComplaintList(results, languageId, customerId, contactId, statusId, dateFrom, dateTo, skip, take, searchSuccess, 600);

            // Set1 holds up to take plus one complaint rows. For example, with take 20 and 21 rows
            // returned, hasMore is true and the 21st row is removed, leaving 20.
            var activePlusOne = complaints.Set1.Count;
            var hasMore = activePlusOne > take;

            if (hasMore)
                complaints.Set1.RemoveAt(activePlusOne - 1);

            // Copied to a List so FindAll can be run once per complaint.
            var sourceDocuments = complaints.Set2.ToList();

            foreach (var complaint in complaints.Set1)
            {
                // Every complaint gets a list, so one with no matching source document ends up
                // with an empty list rather than no entry.
                complaint["SourceDocuments"] = new List<FastExpando>();

                // A source document row belongs to a complaint when its DocumentId equals the
                // complaint's Id. The comparison is dynamic, so the two values must have
                // comparable runtime types.
                foreach (var sourceDocument in sourceDocuments.FindAll(x => x["DocumentId"] == complaint["Id"]))
                {
                    // Only Id, Type and Number are copied; other columns of the source document
                    // row are dropped.
                    FastExpando entry = new FastExpando();

                    ((IDictionary<string, object>)entry).Add("Id", sourceDocument["Id"]);
                    ((IDictionary<string, object>)entry).Add("Type", sourceDocument["Type"]);
                    ((IDictionary<string, object>)entry).Add("Number", sourceDocument["Number"]);

                    complaint["SourceDocuments"].Add(entry);
                };

            }
            // After nesting, Set2 is emptied so source documents appear only under their
            // complaints and not a second time.
            complaints.Set2.Clear();

            // The whole Results object is returned, so callers read the page from Complaints.Set1.
            return new
            {
                Complaints = complaints,
                HasMore = hasMore
            };
        }

        public virtual async Task<IEnumerable<dynamic>> GetStates(byte languageId, int documentTypeId)
        {
            return await Manager.Connection.GetStates(languageId, documentTypeId, null, 600);
        }

        public virtual Task<dynamic> GetArticlesComplaintList(byte languageId, int customerId, string filter, int? documentId, DateTime dateFrom, DateTime dateTo, int skip, int take)
        {
            return null;
        }

        public virtual async Task<dynamic> GetPurchaseDocuments(byte languageId, int customerId, string documentName, DateTime dateFrom, DateTime dateTo)
        {
            var results = new List<ResultIds>();

            if (!string.IsNullOrWhiteSpace(documentName))
            {
                int luceneCount;
                bool searchSuccess;

                // The purchase document name is searched in the Payments category.
                results = FilterHelper.SearchLucene(documentName, Category.Payments, out luceneCount, out searchSuccess);

                // A search that succeeds with no hits returns an empty result without a database
                // call. A failed search falls through and queries with an empty id list.
                if (searchSuccess && results.Count == 0)
                {
                    return new
                    {
                        Complaints = new EmptyResult(),
                        HasMore = false
                    };
                }
            }

            // The cast assumes languageId is a valid ApplicationLanguage value when it is mapped
            // to the ERP language id.
            return await Manager.Connection.GetPurchaseDocuments(results, languageId, customerId, dateFrom, dateTo, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), 600);
        }

        public virtual async Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetComplaintDetails(byte languageId, int customerId, int contactId, int complaintId)
        {
            return await Manager.Connection.GetComplaintDetails(languageId, customerId, contactId, complaintId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), null, null, null, null, 600);
        }

        public virtual async Task<Results<dynamic, dynamic>> GetItemsComplaint(byte languageId, int customerId, int contactId, List<ItemsComplaint> itemsComplaint)
        {
            return await Manager.Connection.GetItemsComplaint(languageId, customerId, contactId, itemsComplaint, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), null, null, null, null, null, 600);
        }

        public virtual async Task<IEnumerable<dynamic>> GetDictionaryCategory(byte languageId)
        {
            // The category list is read from the Dictionary.RequestCompleint dictionary in the
            // requested language.
            return await Manager.Connection.GetDictionaryCategory(languageId, Dictionary.RequestCompleint, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), 600);
        }

        public virtual async Task<Results<dynamic>> AddComplaint(int customerId, int contactId, string sourceNumber, string description, int? sourceDocumentTypeId, int? sourceDocumentId, Int16? sourceDocumentNo, decimal quantity, string reason, int request, string additionalInformation, int articleId)
        {
            return await Manager.Connection.AddComplaint(customerId, contactId, sourceNumber, description, sourceDocumentTypeId, sourceDocumentId, sourceDocumentNo, quantity, reason, request, additionalInformation, articleId, null, 600);
        }
    }
}
