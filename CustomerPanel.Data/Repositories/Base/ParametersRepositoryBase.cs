/*
 * Returns the menu items for a language, customer and contact by forwarding straight to a
 * connection query; the method is virtual so derived repositories can replace it.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Repositories.Interfaces;

namespace CustomerPanel.Data.Repositories.Base
{
    public class ParametersRepositoryBase : RepositoryBase, IParametersRepository
    {
        public ParametersRepositoryBase(ISqlConnectionManager manager) : base(manager) { }

        public virtual async Task<IEnumerable<dynamic>> GetMenuItems(byte languageId, int customerId, int contactId)
        {
            return await Manager.Connection.GetMenuItems(languageId, customerId, contactId);
        }
    }
}
