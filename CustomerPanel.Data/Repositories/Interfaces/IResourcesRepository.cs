/*
 * Provides three asynchronous lookups that return resources as string-to-string dictionaries. They
 * select resources by language id and resource types, by ApplicationLanguage, or by language code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CustomerPanel.Data.Infrastructure.Languages.Const;

namespace CustomerPanel.Data.Repositories.Interfaces
{
    public interface IResourcesRepository
    {
        /// <summary>
        /// resourcesTypes is a byte array, so one call can ask for several types.
        /// </summary>
        Task<Dictionary<string, string>> GetResources(byte languageId, byte[] resourcesTypes);

        Task<Dictionary<string, string>> GetResourcesByLanguageId(ApplicationLanguage applicationLanguage);

        Task<Dictionary<string, string>> GetResourcesByLanguageCode(string langCode);
    }
}
