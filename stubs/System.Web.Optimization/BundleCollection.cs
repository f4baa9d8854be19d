// Stand-in for Microsoft.AspNet.Web.Optimization (not served by any registry here): the registered bundles, found by
// their virtual path.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Web.Optimization
{
    public class BundleCollection : IEnumerable<Bundle>
    {
        private readonly List<Bundle> _bundles = new List<Bundle>();

        /// <summary>
        /// A bundle with the path of one already registered replaces it.
        /// </summary>
        public void Add(Bundle bundle)
        {
            lock (_bundles)
            {
                _bundles.RemoveAll(b => string.Equals(b.Path, bundle.Path, StringComparison.OrdinalIgnoreCase));
                _bundles.Add(bundle);
            }
        }

        /// <summary>
        /// The bundle registered under virtualPath, or null.
        /// </summary>
        public Bundle GetBundleFor(string virtualPath)
        {
            lock (_bundles)
            {
                return _bundles.FirstOrDefault(b => string.Equals(b.Path, virtualPath, StringComparison.OrdinalIgnoreCase));
            }
        }

        public IEnumerator<Bundle> GetEnumerator()
        {
            lock (_bundles)
            {
                return _bundles.ToList().GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
