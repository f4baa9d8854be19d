// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): <link> tags for style bundles.
namespace System.Web.Optimization
{
    public static class Styles
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleRenderer.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);
        }
    }
}
