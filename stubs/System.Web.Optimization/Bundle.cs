// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): a named group of site files given
// by virtual-path patterns ("~/ClientApp/prod/main.*"; a '*' only in the file name).
using System.Collections.Generic;

namespace System.Web.Optimization
{
    public class Bundle
    {
        private readonly List<string> _includes = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        /// <summary>
        /// The bundle's own virtual path ("~/angularScripts"), the name Render is called with.
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// The included patterns, in the order they were added.
        /// </summary>
        public IList<string> Includes
        {
            get { return _includes; }
        }

        public virtual Bundle Include(params string[] virtualPaths)
        {
            _includes.AddRange(virtualPaths);
            return this;
        }

        /// <summary>
        /// Whether a file found by a pattern belongs to this kind of bundle (any file for a plain bundle).
        /// </summary>
        protected internal virtual bool Accepts(string fileName)
        {
            return true;
        }
    }
}
