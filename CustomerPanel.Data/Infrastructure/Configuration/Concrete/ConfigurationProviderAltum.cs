/*
 * Supplies a customer's configuration, first loading any missing customer or group entry into the
 * shared holder. Without a group id it returns the customer entry merged with global. With a group
 * id it also loads the group, then merges global, customer and group. Email and global settings
 * are read straight from the holder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;

namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
	public class ConfigurationProviderAltum : IConfigurationProvider 
	{
		private readonly IConfigurationSetter _configurationSetter;

		public ConfigurationProviderAltum(IConfigurationSetter configurationSetter)
		{
			_configurationSetter = configurationSetter;
		}
		public async Task<IReadOnlyDictionary<string, object>> GetConfiguration(CustomerIdentifier customerIdentifier)
		{
			var hasCustomerGroup = customerIdentifier.CustomerGroupId.HasValue;
			// The contains check and the load run in separate lock sections, so concurrent first
			// requests may both load; the later write replaces the earlier one.
			var hasCustomerConfiguration = HasHolderCustomerConfiguration(customerIdentifier);
			if (!hasCustomerConfiguration)
			{
				await _configurationSetter.SetCustomerConfigurationInHolder(customerIdentifier);
			}
			if (!hasCustomerGroup)
			{
				return ConfigurationHolder.GetCustomerConfigurationJoinedWithGlobal(customerIdentifier);
			}
			var customerGroupId = customerIdentifier.CustomerGroupId.Value;
			var hasCustomerGroupConfiguration = HasHolderCustomerGroupConfiguration(customerGroupId);
			if (!hasCustomerGroupConfiguration)
			{
				// If loading fails, the setter only logs, so the joined read below then throws for
				// the missing entry.
				await _configurationSetter.SetCustomerGroupConfigurationInHolder(customerGroupId);
			}
			return ConfigurationHolder.GetCustomerConfigurationJoinedWithGroupAndGlobal(customerIdentifier, customerGroupId);
		}

		public EmailConfiguration GetEmailConfiguration()
		{
			return ConfigurationHolder.GetEmailConfiguration();
		}

		public IReadOnlyDictionary<string, object> GetGlobalConfiguration()
		{
			return ConfigurationHolder.GetGlobalConfiguration();
		}
		
		private bool HasHolderCustomerConfiguration(CustomerIdentifier customerIdentifier)
		{
			return ConfigurationHolder.ContainsConfigurationForCustomer(customerIdentifier);
		}
		private bool HasHolderCustomerGroupConfiguration(int customerGroupId)
		{
			return ConfigurationHolder.ContainsConfigurationForCustomerGroup(customerGroupId);
		}
		
	}
}
