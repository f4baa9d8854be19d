/*
 * Loads localized strings for the current thread's culture from IResourcesRepository, which is
 * resolved through the MVC DependencyResolver on every call. It offers a blocking and an awaitable
 * path, plus single-type and single-key shortcuts built on the blocking one.
 */
namespace CustomerPanel.Infrastructure
{
    using CustomerPanel.Data.Repositories.Interfaces;

    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Web.Mvc;

    public class ResourcesManager
    {
        public static IDictionary<string, string> GetResources(byte[] resourcesTypes)
        {
            // The culture is read on the caller's thread before Task.Run, so the lookup uses the
            // request's language and not the culture of a pool thread.
            var langId = Language.GetLangId(Thread.CurrentThread.CurrentCulture.Name);
            // The async call runs on the thread pool and .Result blocks until it completes. Errors
            // surface wrapped in an AggregateException.
            return Task.Run(async () => await DependencyResolver.Current.GetService<IResourcesRepository>().GetResources(langId, resourcesTypes)).Result;
        }

        public static async Task<IDictionary<string, string>> GetResourcesAsync(byte[] resourcesTypes)
        {
            var langId = Language.GetLangId(Thread.CurrentThread.CurrentCulture.Name);
            return await DependencyResolver.Current.GetService<IResourcesRepository>().GetResources(langId, resourcesTypes);
        }

        public static IDictionary<string, string> GetResources(byte resourcesType)
        {
            return GetResources(new[] { resourcesType });
        }

        public static string GetResource(byte resourcesType, string key)
        {
            var resources = GetResources(resourcesType);
            if (resources == null)
            {
                // A null dictionary becomes "". Otherwise the Get extension applies, so a missing
                // key still gives null.
                return string.Empty;
            }
            return resources.Get(key);
        }
    }
}
