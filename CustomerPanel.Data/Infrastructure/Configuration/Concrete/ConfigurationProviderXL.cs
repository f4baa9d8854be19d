/*
 * Supplies a customer's configuration from the shared holder and ignores any customer group. It
 * loads the customer entry on first use and returns it merged with the global configuration. Email
 * and global settings are read straight from the holder.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;

namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
	public class ConfigurationProviderXL : IConfigurationProvider
	{
		private readonly IConfigurationSetter _configurationSetter;
		public ConfigurationProviderXL(IConfigurationSetter configurationSetter)
		{
			_configurationSetter = configurationSetter;
		}

		public async Task<IReadOnlyDictionary<string, object>> GetConfiguration(CustomerIdentifier customerIdentifier)
		{
			var hasCustomerConfiguration = HasHolderCustomerConfiguration(customerIdentifier);
			if (!hasCustomerConfiguration)
			{
				// The setter logs loading errors instead of throwing, so a failed load surfaces as
				// a missing-key exception from the joined read.
				await _configurationSetter.SetCustomerConfigurationInHolder(customerIdentifier);
			}
			return ConfigurationHolder.GetCustomerConfigurationJoinedWithGlobal(customerIdentifier);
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
	}
}
