/*
 * Reads configuration in three forms: per-customer settings asynchronously as a read-only
 * key-to-object dictionary, global settings synchronously in the same shape, and email settings as
 * a typed object.
 */
namespace CustomerPanel.Data.Infrastructure.Configuration.Abstract
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using CustomerPanel.Data.Infrastructure.Configuration.Concrete;

    public interface IConfigurationProvider
    {
        Task<IReadOnlyDictionary<string, object>> GetConfiguration(CustomerIdentifier customerIdentifier);
        EmailConfiguration GetEmailConfiguration();
        IReadOnlyDictionary<string, object> GetGlobalConfiguration();
    }
}
