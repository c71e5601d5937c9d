using System.Web;
using System.Web.Optimization;

namespace Dorlavex
{
    /// <summary>
    /// Holds bundle registration; currently adds nothing, so the collection stays unchanged.
    /// </summary>
    public class BundleConfig
    {
        // For more information on bundling, visit https://go.microsoft.com/fwlink/?LinkID=303951
        public static void RegisterBundles(BundleCollection bundles)
        {
        }
    }
}
