using System.Configuration;
using System.Web.Configuration;

namespace Shared.Web.App
{
    public class ApplicationConfiguration : IApplicationConfiguration
    {
        /// <summary>
        /// Returns null if no "DorlavexCloud" entry exists in the configuration.
        /// </summary>
        public ConnectionStringSettings DorlavexCloudConnectionString => WebConfigurationManager.ConnectionStrings["DorlavexCloud"];
    }
}
