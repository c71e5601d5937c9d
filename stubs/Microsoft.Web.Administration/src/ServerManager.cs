// Stand-in for Microsoft.Web.Administration.ServerManager: IIS is not installed here, so it lists no
// sites or application pools, and CommitChanges fails as the real one does without IIS's configuration.
using System.IO;

namespace Microsoft.Web.Administration
{
    public sealed class ServerManager : System.IDisposable
    {
        internal const string IisMissingMessage =
            @"Filename: redirection.config Error: Cannot read configuration file (IIS is not installed on this machine)";

        public ServerManager()
        {
            Sites = new SiteCollection();
            ApplicationPools = new ApplicationPoolCollection();
        }

        public ApplicationPoolCollection ApplicationPools { get; }

        public SiteCollection Sites { get; }

        public void CommitChanges()
        {
            throw new FileNotFoundException(IisMissingMessage, @"redirection.config");
        }

        public void Dispose()
        {
        }
    }
}
