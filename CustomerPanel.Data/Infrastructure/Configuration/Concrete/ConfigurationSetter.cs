/*
 * Loads configuration from the repository and stores it in the shared holder, either per customer,
 * per customer group, or for the global and email settings together. Each method catches and logs
 * every exception, so callers never see a failure, and a failed fetch leaves the holder unchanged.
 */
using System.Threading.Tasks;
using CustomerPanel.Data.Repositories.Interfaces;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Helpers;

namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
	public class ConfigurationSetter : IConfigurationSetter
	{
		private readonly IConfigurationRepository _configurationRepository;

		public ConfigurationSetter(IConfigurationRepository configurationRepository)
		{
			_configurationRepository = configurationRepository;
		}

		public async Task SetCustomerConfigurationInHolder(CustomerIdentifier customerIdentifier)
		{
			try
			{
				var configuration = await _configurationRepository.GetCustomerConfiguration(customerIdentifier);
				// The identifier is stored as given, group id included, which matches how the
				// providers look it up.
				ConfigurationHolder.SetCustomerConfiguration(customerIdentifier,configuration);
			}
			catch (System.Exception ex)
			{
				Logger.Log(ex,true);
			}
		}

		public async Task SetCustomerGroupConfigurationInHolder(int customerGroupId)
		{
			try
			{
				var configuration = await _configurationRepository.GetCustomerGroupConfiguration(customerGroupId);
				ConfigurationHolder.SetCustomerGroupConfiguration(customerGroupId, configuration);
			}
			catch (System.Exception ex)
			{
				Logger.Log(ex, true);
			}
		}

		/// <summary>
		/// The start waits for it, so the global config is set before the first requests arrive.
		/// </summary>
		public async Task SetGlobalConfigurationInHolder()
		{
			try
			{
				var globalConfiguration = await _configurationRepository.GetGlobalConfiguration();
				var emailConfiguration = await _configurationRepository.GetEmailConfiguration();
				// Both fetches finish before either write, so a failure in either fetch leaves
				// both stored values untouched.
				ConfigurationHolder.SetEmailConfiguration(emailConfiguration);
				ConfigurationHolder.SetGlobalConfiguration(globalConfiguration);
			}
			catch (System.Exception ex)
			{
				Logger.Log(ex, true);
			}
		}
	}
}
