// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): a bundle of style sheets; of the
// files a pattern matches it takes the .css ones.
namespace System.Web.Optimization
{
    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath)
        {
        }

        protected internal override bool Accepts(string fileName)
        {
            return string.Equals(System.IO.Path.GetExtension(fileName), ".css", StringComparison.OrdinalIgnoreCase);
        }
    }
}
