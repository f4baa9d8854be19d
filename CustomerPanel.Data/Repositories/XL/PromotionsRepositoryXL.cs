/*
 * Serves promotion list and promotion detail queries. Both methods read per-customer settings
 * through GetConfiguration, optionally narrow results with a Lucene search, and then call a query
 * on the shared connection. Each method then trims one surplus row and returns an anonymous object
 * whose isFilterEmpty flag reports whether that trimming happened.
 */
namespace CustomerPanel.Data.Repositories.XL
{
	using CustomerPanel.Data.Helpers;
	using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
	using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
	using CustomerPanel.Data.Infrastructure.Languages.Concrete;
	using CustomerPanel.Data.Model;
	using CustomerPanel.Data.Repositories.Base;
	using Insight.Database;
	using System;
	using System.Collections.Generic;
	using System.Configuration;
	using System.Threading.Tasks;

	/// <summary>
	/// Adds settings-driven arguments and result post-processing around the connection's promotion
	/// queries.
	/// </summary>
	public class PromotionsRepositoryXL : PromotionsRepositoryBase
	{
		public PromotionsRepositoryXL(
			ISqlConnectionManager manager,
			IConfigurationProvider configurationProvider)
			: base(manager, configurationProvider) { }

		public override async Task<dynamic> GetPromotionDetails(
				byte languageId,
				int customerId,
				int promotionId,
				int groupId,
				string filter,
				bool isNameFiltered,
				bool isCodeFiltered,
				bool isProducerFiltered,
				bool isDescriptionFiltered,
				bool isBrandFiltered,
				int brandId,
				int warehouseId,
				bool onlyAvailable,
				bool filterInGroup,
				List<Feature> features,
				List<Feature> attributes,
				int skip,
				int? take,
				bool getFilter,
				bool updateFilter)
		{
			var configuration = await this.GetConfiguration();

			// Convert.ToInt32 of a missing (null) setting yields 0, so an absent WarehouseId
			// becomes warehouse 0 rather than an error.
			var defaultWarehouseId = Convert.ToInt32(configuration["WarehouseId"]);
			// Optional settings stay null when absent and are passed to the query as null.
			var companyUnitId = configuration["CompanyUnitId"] != null
				? Convert.ToInt32(configuration["CompanyUnitId"])
				: (int?)null;
			var stockFromWerehouse = configuration["StockFromWarehouse"] != null
				? Convert.ToBoolean(configuration["StockFromWarehouse"])
				: (bool?) null;

			var functionStockXl = configuration["StockFunctionXl"] != null
				? Convert.ToBoolean(configuration["StockFunctionXl"])
				: (bool?) null;

			var pageSize = configuration["PageSize"] != null
				? Convert.ToInt32(configuration["PageSize"])
				: (int?)null;

			var showImages = configuration["ShowImages"] != null
				? Convert.ToBoolean(configuration["ShowImages"])
				: (bool?)null;
			var defaultTrnGrpId = configuration["DefaultTwrGroup"] != null
				? Convert.ToInt32(configuration["DefaultTwrGroup"])
				: (int?)null;
			var showCode = configuration["ShowCode"] != null
				? Convert.ToBoolean(configuration["ShowCode"])
				: (bool?)null;

			var resultIds = new List<IndexServiceInterface.ResultIds>();
			// A blank or whitespace filter skips the search, so an empty id list goes to the
			// query.
			if (!string.IsNullOrWhiteSpace(filter))
			{
				int totalResultsInt;
				bool isFiltered;
				resultIds = FilterHelper.SearchLucene(
					filter,
					IndexServiceInterface.Category.Products,
					out totalResultsInt,
					out isFiltered);
				// A search that applied a filter but matched nothing returns EmptyResult without
				// querying the database, with isFilterEmpty false.
				if (isFiltered && resultIds.Count == 0)
					return new { Results = new EmptyResult(), isFilterEmpty = false };
			}

			// The query needs the ERP language id, so the application language id is mapped first.
			var erpLanguageId = ActiveLanguagesHolder.GetErpLanguageIdByLanguageId((Infrastructure.Languages.Const.ApplicationLanguage)languageId);
			var resultSet = await Manager.Connection.GetPromotionDetails(resultIds, languageId, customerId, promotionId, groupId, warehouseId, onlyAvailable, filterInGroup, features, attributes, skip, take, erpLanguageId, null, defaultWarehouseId, null, companyUnitId, functionStockXl, stockFromWerehouse, pageSize, showImages, defaultTrnGrpId, showCode, 600);
			var totalRows = resultSet.Set5.Count;
			// The query can return more rows than requested. For example, with take 20 and 21 rows
			// in Set5, the 21st is removed and isFilterEmpty becomes true. When take is null, the
			// comparison is false, so nothing is trimmed.
			if (totalRows > take)
				resultSet.Set5.RemoveAt(totalRows - 1);

			//limit carts
			((IDictionary<string, object>)resultSet.Set4[0]).Add("CartCount", Convert.ToByte(ConfigurationManager.AppSettings["CartCount"]));
			//set appID
			((IDictionary<string, object>)resultSet.Set4[0]).Add("ApplicationId", Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]));

			return new
			{
				Results = resultSet,
				isFilterEmpty = totalRows > take
			};
		}

		public override async Task<dynamic> GetPromotionList(
				byte languageId,
				int customerId,
				int contactId,
				string searchText,
				int skip,
				int take,
				bool getFilter,
				bool updateFilter)
		{
			// Only WarehouseId is read from the customer configuration here.
			int defaultWarehouseId = Convert.ToInt32((await GetConfiguration())["WarehouseId"]);
			var applicationId = Convert.ToByte(ConfigurationManager.AppSettings["ApplicationId"]);

			var resultIds = new List<IndexServiceInterface.ResultIds>();
			if (!string.IsNullOrWhiteSpace(searchText))
			{
				int totalResultsInt;
				bool isFiltered;
				resultIds = FilterHelper.SearchLucene(
					searchText,
					IndexServiceInterface.Category.Discounts,
					out totalResultsInt,
					out isFiltered);
				// Unlike the detail query, this early return still carries ApplicationId, so the
				// response shape matches the normal result.
				if (isFiltered && resultIds.Count == 0)
					return new
					{
						Results = new EmptyResult(),
						isFilterEmpty = false,
						ApplicationId = applicationId
					};
			}

			Results<dynamic> resultSet = await Manager.Connection.GetPromotionList(resultIds, languageId, customerId, skip, take, null, defaultWarehouseId, 600);
			var totalRows = resultSet.Set1.Count;
			// Same trimming as the detail query. For example, with take 10 and 11 rows, the last
			// row is dropped and the flag is true.
			if (totalRows > take)
				resultSet.Set1.RemoveAt(totalRows - 1);
			foreach (var pro in resultSet.Set1)
			{
				// The raw Cyclic column is replaced by a flag computed from Cyclic, EffectiveFrom
				// and Until, so callers see only IsCyclic.
				pro["IsCyclic"] = IsCyclic(pro["Cyclic"], pro["EffectiveFrom"], pro["Until"]);
				((IDictionary<string, object>)pro).Remove("Cyclic");
			}
			return new
			{
				Results = resultSet,
				isFilterEmpty = totalRows > take,
				ApplicationId = applicationId
			};
		}

		/// <summary>
		/// Configuration is keyed by the current identity's customer id, not by the customerId
		/// argument the public methods receive.
		/// </summary>
		protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
		{
			var identity = Security.IdentityService.GetIdentity();
			return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, null));
		}
	}
}
