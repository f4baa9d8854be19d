/*
 * Reads configuration at customer, customer group and global scope as read-only key-to-object
 * dictionaries, plus email settings as a typed object; every call is asynchronous.
 */
namespace CustomerPanel.Data.Repositories.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CustomerPanel.Data.Infrastructure.Configuration.Concrete;

    public interface IConfigurationRepository
    {
        Task<IReadOnlyDictionary<string, object>> GetCustomerConfiguration(CustomerIdentifier customerIdentifier);
        Task<IReadOnlyDictionary<string, object>> GetCustomerGroupConfiguration(int customerGroupId);
        Task<IReadOnlyDictionary<string, object>> GetGlobalConfiguration();
        Task<Infrastructure.Configuration.Concrete.EmailConfiguration> GetEmailConfiguration();
    }
}
