/*
 * Drops a customer's cached configuration, so the next provider call loads it again; any exception
 * is logged instead of propagating.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;

namespace CustomerPanel.Data.Infrastructure.Configuration.Concrete
{
	public class ConfigurationRemover : IConfigurationRemover
	{
		public void RemoveCustomerConfigurationInHolder(CustomerIdentifier customerIdentifier)
		{
			try
			{
				ConfigurationHolder.RemoveCustomerConfiguration(customerIdentifier);
			}
			catch (System.Exception ex)
			{
				Logger.Log(ex,true);
			}
		}
	}
}
