/*
 * Fetches configuration for the current customer by passing its customer id and group id to the
 * shared configuration provider and returning the provider's key-value result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Article.GettingPriceAndStockLevel.Concrete;
using CustomerPanel.Data.Infrastructure.Article.GettingUnitConverter.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class ItemsRepositoryAltum : ItemsRepositoryBase
    {
        protected async override Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            // Identity is read on every call rather than stored; customer id and group id together
            // form the lookup key.
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(
                new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
        }
    }
}
