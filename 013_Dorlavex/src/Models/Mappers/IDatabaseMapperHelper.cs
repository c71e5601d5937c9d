/*
 * Fills an existing DatabaseViewModel from a master database and cache, with metadata off by
 * default, and separately builds a build-info view model.
 */
using Dorlavex.Cache;
using Dorlavex.Models.WebApi;

namespace Dorlavex.Models.Mappers
{
    public interface IDatabaseMapperHelper
    {
        void PopulateViewModelFromMasterDatabaseAndMetadata(DatabaseViewModel databaseViewModel, Master.Database masterDatabase, ICache cache, bool isDesigned, bool populateMetadata = false);
        BuildInfoViewModel RetrieveBuildInfo(Master.Database database);
    }
}
