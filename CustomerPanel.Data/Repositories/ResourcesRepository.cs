/*
 * Reads localized resource texts as key-to-text dictionaries, selected by resource types and
 * language id, by language enum or by language code.
 */
using CustomerPanel.Data.Helpers;
using CustomerPanel.Data.Infrastructure.Languages.Concrete;
using CustomerPanel.Data.Model;
using CustomerPanel.Data.Repositories.Base;
using CustomerPanel.Data.Repositories.Interfaces;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Repositories
{
    public class ResourcesRepository : RepositoryBase, IResourcesRepository
    {
        public ResourcesRepository(ISqlConnectionManager manager) : base(manager)
        {
        }

        public async Task<Dictionary<string, string>> GetResources(byte languageId, byte[] resourcesTypes)
        {
            // Each requested byte is wrapped in a ResourcesTypes row before the query.
            // ToDictionary throws if the result holds the same key twice.
            return (await Manager.Connection.GetResources(languageId, resourcesTypes.Select(r => new ResourcesTypes { ResourceTypeId = r }).ToList(), 600))
                .ToDictionary(item => item.Key, item => item.Value);
        }

        public async Task<Dictionary<string, string>> GetResourcesByLanguageId(ApplicationLanguage applicationLanguage)
        {
            // The enum is passed to the query as its underlying integer value.
            return (await Manager.Connection.GetResourcesByLanguageId((int)applicationLanguage, 600))
                .ToDictionary(item => item.Key, item => item.Value);
        }

        public async Task<Dictionary<string, string>> GetResourcesByLanguageCode(string langCode)
        {
            // The code string is passed to the query unchanged. As above, a duplicate key in the
            // result makes ToDictionary throw.
            return (await Manager.Connection.GetResourcesByLanguageCode(langCode, 600))
                .ToDictionary(item => item.Key, item => item.Value);
        }
    }
}
