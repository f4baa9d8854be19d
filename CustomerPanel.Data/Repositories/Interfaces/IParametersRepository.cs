/*
 * Exposes one asynchronous lookup of menu items for a given language, customer and contact.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IParametersRepository
    {
        Task<IEnumerable<object>> GetMenuItems(byte languageId, int customerId, int contactId);
    }
}
