// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): the application's bundles.
namespace System.Web.Optimization
{
    public static class BundleTable
    {
        private static readonly BundleCollection _bundles = new BundleCollection();

        public static BundleCollection Bundles
        {
            get { return _bundles; }
        }

        /// <summary>
        /// Kept for BundleConfig; this stand-in neither combines nor minifies, so every file is always rendered and
        /// served on its own (what the real library does when this is false).
        /// </summary>
        public static bool EnableOptimizations { get; set; }
    }
}
