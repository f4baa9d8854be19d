/*
 * Serves configuration dictionaries: global, email and customer-group lookups are left to
 * subclasses, while customer-level configuration is read here through the manager's shared
 * connection.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Repositories.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Base
{
    public abstract class ConfigurationRepositoryBase : RepositoryBase, IConfigurationRepository
    {
        public abstract Task<IReadOnlyDictionary<string, object>> GetGlobalConfiguration();

        public abstract Task<EmailConfiguration> GetEmailConfiguration();

        public abstract Task<IReadOnlyDictionary<string, object>> GetCustomerGroupConfiguration(int customerGroupId);

        protected ConfigurationRepositoryBase(ISqlConnectionManager manager) : base(manager)
        {
        }

        public virtual async Task<IReadOnlyDictionary<string, object>> GetCustomerConfiguration(CustomerIdentifier customerIdentifier)
        {
            var results = await this.Manager.Connection.GetCustomerConfiguration(customerIdentifier.CustomerId, customerIdentifier.CustomerGroupId, 600);
            // The first row of the first result set holds the customer's settings as column-value
            // pairs, so at least one row must come back.
            dynamic dynamicResult = results.Set1[0];

            // Wrapping the row gives callers a read-only view keyed by column name.
            return new ReadOnlyDictionary<string, object>(dynamicResult);
        }
    }
}
