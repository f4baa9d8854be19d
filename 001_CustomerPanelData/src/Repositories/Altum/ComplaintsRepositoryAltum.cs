using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Helpers;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Configuration.Concrete;
using System.Collections.Generic;
using System;
using CustomerPanel.Data.Security;
using CustomerPanel.Data.Infrastructure.Configuration.Abstract;
using CustomerPanel.Security;
using Insight.Database;
using Comarch.B2.Core.Interfaces;

namespace CustomerPanel.Data.Repositories.Altum
{
    /// <summary>
    /// Complaint handling here reads settings scoped to the signed-in customer and their customer
    /// group, not only the global ones.
    /// </summary>
    public class ComplaintsRepositoryAltum : ComplaintsRepositoryBase
    {
        public ComplaintsRepositoryAltum(ISqlConnectionManager manager, IConfigurationProvider configurationProvider) : base(manager, configurationProvider) { }


        /// <summary>
        /// Resolved on every call from the current identity, so the result follows whoever is
        /// signed in for this request.
        /// </summary>
        protected override async Task<IReadOnlyDictionary<string, object>> GetConfiguration()
        {
            var identity = IdentityService.GetIdentity();
            return await _configurationProvider.GetConfiguration(new CustomerIdentifier(identity.CustomerId, identity.CustomerGroupId));
        }
    }
}
