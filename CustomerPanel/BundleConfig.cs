/*
 * Adds one style bundle and one script bundle over the built client files, matched by wildcard,
 * and turns optimization off so each file is served separately and unminified.
 */
using System.Web.Optimization;

namespace CustomerPanel
{
    public class BundleConfig
    {
        public static void RegisterBundles(BundleCollection bundles)
        {
            bundles.Add(new StyleBundle("~/angularStyles").Include("~/ClientApp/prod/styles.*"));
            // Scripts render in include order, so inline, runtime and polyfills load before main.
            bundles.Add(new ScriptBundle("~/angularScripts")
                .Include("~/ClientApp/prod/inline.*")
                .Include("~/ClientApp/prod/runtime.*")
                .Include("~/ClientApp/prod/polyfills.*")
                .Include("~/ClientApp/prod/main.*"));

            BundleTable.EnableOptimizations = false;
        }
    }
}
