/*
 * Leaves delivery behaviour to its base class and only supplies the configuration lookup. The
 * constructor hands the connection manager and configuration provider straight to the base. The
 * lookup reads the current identity and asks the provider for the settings keyed by that
 * identity's customer id and customer group.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Attachments.Abstract;
using CustomerPanel.Data.Infrastructure.Attachments.Concrete;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class DeliveryRepositoryAltum : DeliveryRepositoryBase
    {
        public DeliveryRepositoryAltum(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager, configurationProvider)
        {
        }

        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
        }
    }
}
