/*
 * Serves a customer's inquiries from the database: a paged list with optional full-text search,
 * state lookups, details, description updates and removal. Each query runs on the shared
 * Manager.Connection and passes 600 as its last argument. Adding an inquiry from a cart and
 * loading configuration are abstract, so each subclass supplies them. The cart repository and
 * configuration provider passed to the constructor are kept in fields that subclasses can reach.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Generic.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using System.Collections.Generic;
using System.Configuration;
using System.Threading.Tasks;
using System;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class InquiriesRepositoryBase : RepositoryBase, IInquiriesRepository
    {
        protected readonly IConfigurationProvider _configurationProvider;
        protected ICartRepository _cartRepository;

        public abstract Task<RepositoryGenericResponse> AddInquiry(byte languageId, int customerId, int contactId, byte cartId);
        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

        public InquiriesRepositoryBase(ISqlConnectionManager manager, ICartRepository cartRepository, IConfigurationProvider configurationProvider) : base(manager)
        {
            _configurationProvider = configurationProvider;
            _cartRepository = cartRepository;
		}

        /// <summary>
        /// Fetches one row past take to detect a next page; the extra row is removed before
        /// returning.
        /// </summary>
        public virtual async Task<dynamic> GetInquiryList(byte languageId, int customerId, int contactId, string document, int stateId, DateTime dateFrom, DateTime dateTo, int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
        {
            var searchIds = new List<ResultIds>();
            var isFiltered = false;
            // A blank search text skips the search, so searchIds stays empty and isFiltered
            // stays false.
            if (!String.IsNullOrWhiteSpace(document))
            {
                int total;
				// The hit count in total is not used; the matched ids and the isFiltered flag set
				// by the search are passed on to the list query.
				searchIds = FilterHelper.SearchLucene(document, Category.Inquries, out total, out isFiltered);
            }
            Results<dynamic> list = await Manager.Connection.GetInquiryList(searchIds, languageId, customerId, stateId, dateFrom, dateTo, skip, take, default(int?), isFiltered, 600);
            var count = list.Set1.Count;
            // More than take rows means another page exists; the last row is dropped so at most
            // take rows are returned.
            var hasNext = count > take;
            // For example, take 20 and 21 rows from the query gives hasNext true and 20 rows
            // returned; exactly 20 rows gives hasNext false and nothing removed.
            if (hasNext)
                list.Set1.RemoveAt(count - 1);
            return new { list, next = hasNext };
        }

        public virtual async Task<IEnumerable<dynamic>> GetStates(byte languageId, bool getDescription)
        {
            var result = await Manager.Connection.GetStates(languageId, Dictionary.InquiryType, getDescription, 600);
            return result;
        }

		public virtual async Task<Results<dynamic, dynamic>> GetInquiryDetails(byte languageId, int customerId, int inquiryId)
        {
			// The ERP language id is derived from the application language, so languageId must map
			// to an ApplicationLanguage value.
			Results<dynamic, dynamic, dynamic, dynamic, dynamic> result = await Manager.Connection.GetInquiryDetails(languageId, customerId, inquiryId, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage) languageId), default(int?), default(int?), 600);
            ((IDictionary<string, object>) result.Set4[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));
			return result;
        }

        public virtual async Task UpdateInquiry(int customerId, int inquiryId, string description)
        {
			// Nothing is returned, but the call is awaited, so a failing update reaches the caller
			// as an exception.
			await Manager.Connection.UpdateInquiry(customerId, inquiryId, description, 600);
        }

        public virtual async Task<bool> RemoveInquiry(int customerId, int inquiryId)
        {
			// The boolean from the query is returned as it is.
			var result = await Manager.Connection.RemoveInquiry(customerId, inquiryId, 600);
			return result;
        }
    }
}
