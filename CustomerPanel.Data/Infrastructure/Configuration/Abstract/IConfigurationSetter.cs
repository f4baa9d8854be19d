/*
 * Loads configuration into the holder at three scopes, customer, customer group and global, each
 * through an asynchronous call that returns no value.
 */
namespace CustomerPanel.Data.Infrastructure.Configuration.Abstract
{
    using System.Threading.Tasks;
    using CustomerPanel.Data.Infrastructure.Configuration.Concrete;

    public interface IConfigurationSetter
    {
        Task SetCustomerConfigurationInHolder(CustomerIdentifier customerIdentifier);
        Task SetCustomerGroupConfigurationInHolder(int customerGroupId);
        Task SetGlobalConfigurationInHolder();
    }
}
