using System.Collections.Generic;
using Dorlavex.Master.Models;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a dashboard context without any auth checks applied
    /// </summary>
    /// <remarks>Note that instances of this interface should be shared ONLY for use by code which exists internal to
    /// the product (such as the Integration Tests). This interface exists solely to serve these specialised use
    /// cases, and is NOT intended to be referenced by any other application code.</remarks>
    public interface IDashboardContextWithoutAuth
    {
        /// <summary>
        /// Takes whole dashboard models rather than ids, and applies no permission check.
        /// </summary>
        void RemoveExternalLinks(IEnumerable<Dashboard> dashboards);
    }
}
