/*
 * Builds the customer package list, the package-state list and package details from database calls
 * on the manager's connection. GetPackageList first narrows the query with search ids when search
 * text is given, then trims one row that marks a further page, then tags each row that has a
 * waybill with link fields. Subclasses supply their own configuration.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.IndexServiceInterface;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class DeliveryRepositoryBase : RepositoryBase, IDeliveryRepository
    {
        protected readonly IConfigurationProvider _configurationProvider;

        protected abstract Task<IReadOnlyDictionary<string, object>> GetConfiguration();

        public DeliveryRepositoryBase(ISqlConnectionManager manager, IConfigurationProvider configurationProvider)
            : base(manager)
        {
            _configurationProvider = configurationProvider;
        }

        public virtual async Task<dynamic> GetPackageList(byte languageId, int customerId, int contactId, string document, int stateId, DateTime dateFrom, DateTime dateTo,
            int skip, int take, bool getFilter, bool updateFilter, bool controlDate)
        {
            var ids = new List<ResultIds>();
            bool isFiltered = false;
            if (!string.IsNullOrWhiteSpace(document))
            {
                // Without search text, ids stays empty and isFiltered stays false, and both are still
                // passed to the query.
                ids = FilterHelper.SearchLucene(document, Category.Delivery, out var total, out isFiltered);
            }
            Results<dynamic> packages = await Manager.Connection.GetPackageList(ids, languageId, customerId, stateId, dateFrom, dateTo, skip, take, isFiltered: isFiltered);

            var rows = packages.Set1;
            int count = rows.Count;
            // A row beyond take means another page exists. For example, with take 20 and 21 rows
            // returned, hasNextPage is true and the 21st row is removed, so the caller sees 20.
            var hasNextPage = count > take;
            if (hasNextPage)
            {
                rows.RemoveAt(count - 1);
            }
            foreach (var item in rows)
            {
                // Rows with an empty Waybill get neither IsLink nor WaybillLink.
                if (!item["Waybill"].Equals(string.Empty))
                {
                    var httpPrefix = "http://";
                    var httpsPrefix = "https://";
                    var wwwPrefix = "www.";
                    // Lowercasing is only for the prefix checks; WaybillLink keeps the original
                    // casing.
                    var uri = item["Waybill"].ToLowerInvariant();
                    var http = uri.StartsWith(httpPrefix);
                    var https = uri.StartsWith(httpsPrefix);
                    var www = uri.StartsWith(wwwPrefix);
                    if (http || https || www)
                    {
                        ((IDictionary<string, object>)item).Add("IsLink", true);
                        ((IDictionary<string, object>)item).Add("WaybillLink", http || https ? item["Waybill"] : string.Format("http://{0}", item["Waybill"]));
                    }
                    else
                    {
                        ((IDictionary<string, object>)item).Add("IsLink", false);
                    }
                }
            }
            // The full result set is returned, with Set1 already trimmed and its rows tagged in
            // place.
            return new { result = packages, hasNextPage = hasNextPage };
        }

        public virtual async Task<IEnumerable<dynamic>> GetStates(byte languageId)
        {
            // Only states for the package type are requested, in the given language.
            return await Manager.Connection.GetStates(languageId, Dictionary.PackageType);
        }

        public virtual async Task<dynamic> GetPackageDetails(byte languageId, int customerId, int packageId, int skip, int take)
        {
            return await Manager.Connection.GetPackageDetails(languageId, customerId, packageId, skip, take);
        }
    }
}
