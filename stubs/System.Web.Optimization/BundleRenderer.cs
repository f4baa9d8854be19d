// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): turns bundle paths into one tag per
// file, shared by Styles.Render and Scripts.Render.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    internal static class BundleRenderer
    {
        /// <summary>
        /// For a registered bundle: a tag for each file its patterns match under the site root, pattern by pattern,
        /// the files of one pattern in name order, each file once. Any other path: one tag for that path.
        /// </summary>
        public static IHtmlString Render(string tagFormat, string[] paths)
        {
            var html = new StringBuilder();

            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                var urls = bundle == null ? new[] { path } : GetFiles(bundle);

                foreach (var url in urls)
                {
                    html.AppendFormat(tagFormat, HttpUtility.HtmlAttributeEncode(ToUrl(url)));
                    html.Append(Environment.NewLine);
                }
            }

            return new HtmlString(html.ToString());
        }

        private static IEnumerable<string> GetFiles(Bundle bundle)
        {
            var files = new List<string>();

            foreach (var pattern in bundle.Includes)
            {
                var slash = pattern.LastIndexOf('/');
                var directory = slash < 0 ? "~/" : pattern.Substring(0, slash + 1);
                var searchPattern = pattern.Substring(slash + 1);

                var physicalDirectory = MapPath(directory);
                if (physicalDirectory == null || !Directory.Exists(physicalDirectory))
                {
                    continue;
                }

                var found = Directory.GetFiles(physicalDirectory, searchPattern)
                    .Select(Path.GetFileName)
                    .Where(bundle.Accepts)
                    .OrderBy(name => name, StringComparer.Ordinal)
                    .Select(name => directory + name);

                files.AddRange(found.Where(file => !files.Contains(file)));
            }

            return files;
        }

        private static string MapPath(string virtualPath)
        {
            if (HttpContext.Current != null)
            {
                return HttpContext.Current.Server.MapPath(virtualPath);
            }

            return HostingEnvironment.MapPath(virtualPath);
        }

        private static string ToUrl(string virtualPath)
        {
            return virtualPath.StartsWith("~", StringComparison.Ordinal)
                ? VirtualPathUtility.ToAbsolute(virtualPath)
                : virtualPath;
        }
    }
}
