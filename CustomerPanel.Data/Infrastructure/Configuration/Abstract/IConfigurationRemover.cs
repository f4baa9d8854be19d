/*
 * Removes the configuration stored in the holder for one customer identifier; IConfigurationSetter
 * fills the same holder.
 */
namespace CustomerPanel.Data.Infrastructure.Configuration.Abstract
{
    using CustomerPanel.Data.Infrastructure.Configuration.Concrete;

    public interface IConfigurationRemover
    {
        void RemoveCustomerConfigurationInHolder(CustomerIdentifier customerIdentifier);
    }
}
