/*
 * Loads configuration for the Altum back end through database calls on the shared connection and
 * returns it as a read-only dictionary of column name to value. Both loaders take only the first
 * result row, and a missing row yields an empty dictionary rather than null.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class ConfigurationRepositoryAltum : ConfigurationRepositoryBase
    {
        public ConfigurationRepositoryAltum(ISqlConnectionManager manager) : base(manager) { }

        public override async Task<IReadOnlyDictionary<string, object>> GetGlobalConfiguration()
        {
            // A blank or whitespace-only key setting is sent as null, so the query gets no empty
            // string.
            string loginConfirmationKey = string.IsNullOrWhiteSpace(AppSettings.ResourceKeyOfLoginConfirmation) ? null : AppSettings.ResourceKeyOfLoginConfirmation;

            var results = await Manager.Connection.GetGlobalConfiguration(loginConfirmationKey, 600);

            if (results.Set1.Count == 0)
                return new ReadOnlyDictionary<string, object>(new Dictionary<string, object>());

            // The first row is copied into a new Dictionary, so the returned view does not wrap
            // the row itself.
            return new ReadOnlyDictionary<string, object>(new Dictionary<string, object>(results.Set1[0]));
        }


        public override async Task<IReadOnlyDictionary<string, object>> GetCustomerGroupConfiguration(int customerGroupId)
        {
            var results = await Manager.Connection.GetCustomerGroupConfiguration(customerGroupId, 600);

            if (results.Set1.Count == 0)
                return new ReadOnlyDictionary<string, object>(new Dictionary<string, object>());

            // Here the row is wrapped as it is, without copying.
            return new ReadOnlyDictionary<string, object>(results.Set1[0]);
        }

        public override async Task<EmailConfiguration> GetEmailConfiguration()
        {
            return null;
        }
    }
}
