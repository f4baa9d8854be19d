/*
 * Shared base for quote repositories. It runs the quote list, state, dictionary and state-update
 * queries over the inherited connection, and leaves quote details and configuration to subclasses.
 * The quote list search turns a free-text document filter into index ids first. It then pages the
 * rows and folds the second result set of linked orders into each quote row before returning.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Infrastructure.Languages.Const;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;

namespace CustomerPanel.Data.Repositories.Base
{
	public abstract class QuotesRepositoryBase : RepositoryBase, IQuotesRepository
	{
		protected readonly IConfigurationProvider _configurationProvider;

		public QuotesRepositoryBase(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager)
		{
			_configurationProvider = configurationProvider;
		}

		#region CQRS

		public virtual async Task<object> GetQuoteList(
			byte languageId,
			int customerId,
			int contactId,
			string document,
			int stateId,
			bool valid,
			DateTime dateFrom,
			DateTime dateTo,
			int skip,
			int take,
			bool getFilter,
			bool updateFilter,
			bool controlDate)
		{
			List<ResultIds> filterIds = new List<ResultIds>();
			bool isFiltered = false;
			// Only non-blank text goes to the index search. Otherwise an empty id list and
			// isFiltered false reach the query, which leaves the rows unfiltered by document.
			if (!String.IsNullOrWhiteSpace(document))
			{
				int count;
                filterIds = FilterHelper.SearchLucene(document, Category.Quotes, out count, out isFiltered);
			}

			var result = await Manager.Connection.GetQuoteList(filterIds, languageId, customerId, stateId, valid, dateFrom, dateTo, skip, take,
				 null, isFiltered, 600);

			// More than take rows signals a further page: with take 20 and 21 rows returned,
			// hasMore is true and the last row is dropped, leaving 20.
			var rowCount = result.Set1.Count;
			var hasMore = rowCount > take;
			if (hasMore)
				result.Set1.RemoveAt(rowCount - 1);

			// Copied into a List so FindAll can be used for the per-quote lookup below.
			var orderRows = new List<dynamic>(result.Set2);

			foreach (dynamic row in result.Set1)
			{
				// Every quote row gets an Orders list, empty when no row in the second set has a
				// matching DocumentId. Each entry carries only Id and Number.
				row["Orders"] = new List<FastExpando>();
				foreach (dynamic orderRow in orderRows.FindAll(x => x["DocumentId"] == row["Id"]))
				{
					var order = new FastExpando();
					order.Add("Id", orderRow["Id"]);
					order.Add("Number", orderRow["Number"]);
					row["Orders"].Add(order);
				}
			}

			// Cleared after folding, so the returned State carries order data only inside the
			// Orders of each quote row.
			result.Set2.Clear();

			return new
			{
				State = result,
				IsMore = hasMore,
				NextNumber = result.Set3.Count > 0 ? result.Set3[0]["Number"] : 0,
            };
		}

		public virtual async Task<IEnumerable<dynamic>> GetStates(byte languageId, bool getDescription)
		{
			return await Manager.Connection.GetStates(languageId, Dictionary.QuoteType, getDescription, 600);
		}

		public virtual async Task<IEnumerable<dynamic>> GetDictionaryCategory(byte languageId)
		{
			// The application language id is cast to ApplicationLanguage and mapped to its ERP
			// counterpart for the third argument.
			return await Manager.Connection.GetDictionaryCategory(languageId, Dictionary.FiascoCodes, ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((ApplicationLanguage)languageId), 600);
		}

		public virtual async Task<bool> UpdateQuoteState(int customerId, int quoteId, string sourceNumber, short stateId, short? reasonForRejectionId)
		{
			return await Manager.Connection.UpdateQuoteState(customerId, quoteId, sourceNumber, stateId, reasonForRejectionId, 600);
		}

		#endregion

		protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

		public abstract Task<Results<dynamic, dynamic, dynamic, dynamic, dynamic, dynamic>> GetQuoteDetails(
			byte languageId,
			int customerId,
			int contactId,
			int quoteId);
	}
}
