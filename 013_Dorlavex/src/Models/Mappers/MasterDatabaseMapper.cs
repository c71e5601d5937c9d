/*
 * Builds a DatabaseViewModel for a master database by handing the work to the injected helper, and
 * adds build information only when the caller asks for it.
 */
using Dorlavex.Cache;
using Dorlavex.Models.Master;
using Dorlavex.Models.WebApi;

namespace Dorlavex.Models.Mappers
{
    public class MasterDatabaseMapper : IMasterDatabaseMapper
    {
        private readonly IDatabaseMapperHelper _databaseMapperHelper;

        public MasterDatabaseMapper(IDatabaseMapperHelper databaseMapperHelper)
        {
            _databaseMapperHelper = databaseMapperHelper;
        }

        public DatabaseViewModel MasterDatabaseToViewModel(Master.Database database, ICache cache, bool isDesigned, bool includeBuildInfo = false, bool includeMetadata = false)
        {
            var result = new DatabaseViewModel();
            // The helper fills the common fields and adds metadata only when includeMetadata is
            // true.
            _databaseMapperHelper.PopulateViewModelFromMasterDatabaseAndMetadata(result, database, cache, isDesigned, includeMetadata);

            if (includeBuildInfo)
            {
                // Build info is retrieved only on request, so the default path makes no extra
                // call.
                result.BuildInfo = _databaseMapperHelper.RetrieveBuildInfo(database);
            }

            return result;
        }
    }

}
