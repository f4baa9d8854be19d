// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): a bundle of scripts; of the files
// a pattern matches it takes the .js ones.
namespace System.Web.Optimization
{
    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }

        protected internal override bool Accepts(string fileName)
        {
            return string.Equals(System.IO.Path.GetExtension(fileName), ".js", StringComparison.OrdinalIgnoreCase);
        }
    }
}
