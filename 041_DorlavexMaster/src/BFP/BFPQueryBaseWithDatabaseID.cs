/*
 * Abstract query base carrying only a settable database ID, with no constructor.
 */
using Shared.CQS;

namespace Dorlavex.Master.BFP
{
    public abstract class BFPQueryBaseWithDatabaseID<TResponse> : IHasDatabaseID, IQuery<TResponse>
    {
        public int DatabaseID { get; set; }
    }
}
