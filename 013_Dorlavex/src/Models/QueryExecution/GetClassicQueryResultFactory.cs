/*
 * Builds GetClassicQueryResult handlers from the AppContext and DorlavexMaster it holds; each
 * Create call returns a new handler that uses the AppContext-based constructor.
 */
using Dorlavex.Models.Master;

namespace Dorlavex.Models.QueryExecution
{
    public class GetClassicQueryResultFactory : IGetClassicQueryResultFactory
    {
        public GetClassicQueryResultFactory(AppContext appContext, DorlavexMaster dorlavexMaster)
        {
            this.AppContext = appContext;
            this.DorlavexMaster = dorlavexMaster;
        }

        AppContext AppContext { get; }
        DorlavexMaster DorlavexMaster { get; }

        public IGetClassicQueryResult Create()
        {
            return new GetClassicQueryResult(this.AppContext, this.DorlavexMaster);
        }
    }
}
