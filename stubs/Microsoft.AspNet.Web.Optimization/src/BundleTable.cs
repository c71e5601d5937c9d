// Stand-in for System.Web.Optimization's BundleTable, BundleCollection and Bundle: the application's bundles by
// virtual path, each listing the files it joins.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace System.Web.Optimization
{
    public static class BundleTable
    {
        public static BundleCollection Bundles { get; } = new BundleCollection();

        public static bool EnableOptimizations { get; set; }
    }

    public class BundleCollection : Collection<Bundle>
    {
        public Bundle GetBundleFor(string bundleVirtualPath)
        {
            return this.FirstOrDefault(b => string.Equals(b.Path, bundleVirtualPath, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class Bundle
    {
        private readonly List<string> _files = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; }

        public IReadOnlyList<string> Files => _files;

        /// <summary>
        /// Stores the paths as given; System.Web.Optimization's Include expands wildcards and
        /// throws for a path that is not app-relative (~/).
        /// </summary>
        public virtual Bundle Include(params string[] virtualPaths)
        {
            _files.AddRange(virtualPaths);
            return this;
        }
    }
}
