/*
 * Builds an AppContext from the given session alone, passing null for the connection string
 * provider, organisation, master entities and sync entities. Each null is cast so that var can
 * take the declared interface type.
 */
using Shared.App;
using Shared.App.Session;
using Shared.Web.Infrastructure;

namespace Dorlavex.Models.Hangfire.Context
{
    public class AppContextProvider : IAppContextProvider
    {
        public IAppContext Get(ICurrentSession currentSession)
        {
            var connectionStringProvider = (IConnectionStringProvider)null;
            var organisation = (Dorlavex.Identity.IOrganisation)null;
            var masterEntities = (Dorlavex.Master.Entities.IMasterEntities)null;
            var syncEntities = (Dorlavex.Sync.Entities.ISyncEntities)null;
            return new AppContext(currentSession, connectionStringProvider, organisation, masterEntities, syncEntities);
        }
    }
}
