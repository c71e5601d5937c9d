/*
 * Bundles the cache, master context and statements service that result conversion needs;
 * FromAppContext copies those three references from the application context.
 */
using Dorlavex.Cache;
using Dorlavex.FS;
using Dorlavex.Master;

namespace Dorlavex.Models.ProcessedQueryResult
{
    public class ServicesContainer
    {
        public Dorlavex.Cache.Cache Cache { get; set; }
        public MasterContext MasterContext { get; set; }
        public IStatementsService StatementsService { get; set; }

        public static ServicesContainer FromAppContext(AppContext appContext)
        {
            return new ServicesContainer
            {
                Cache = appContext.Cache,
                MasterContext = appContext.Master,
                StatementsService = appContext.StatementsService
            };
        }
    }
}
