/*
 * Gives the quotes repository the configuration for the signed-in customer. It reads the current
 * identity, then asks the configuration provider for values keyed by that customer's id and group
 * id.
 */
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using Insight.Database;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    public partial class QuotesRepositoryAltum : QuotesRepositoryBase
    {
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
        }
    }
}
