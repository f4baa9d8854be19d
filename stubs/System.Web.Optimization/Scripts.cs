// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): <script> tags for script bundles.
namespace System.Web.Optimization
{
    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths)
        {
            return BundleRenderer.Render("<script src=\"{0}\"></script>", paths);
        }
    }
}
