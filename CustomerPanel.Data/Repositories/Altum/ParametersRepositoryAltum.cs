/*
 * Fetches menu items for a language, customer and contact by passing them, plus the current
 * identity's customer group, to a query on the shared SQL connection.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Security;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Altum
{
    public class ParametersRepositoryAltum : ParametersRepositoryBase
    {
        public ParametersRepositoryAltum(ISqlConnectionManager manager) : base(manager)
        { }

        public override async Task<IEnumerable<dynamic>> GetMenuItems(byte languageId, int customerId, int contactId)
        {
            // The customer group comes from the ambient identity rather than a parameter, so the
            // result depends on the identity current at call time.
            return await Manager.Connection.GetMenuItems(languageId, customerId, contactId, IdentityService.GetIdentity().CustomerGroupId, 600);
        }
    }
}
