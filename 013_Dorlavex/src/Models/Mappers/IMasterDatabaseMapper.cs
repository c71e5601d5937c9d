/*
 * Maps a master database to a view model; build info and metadata are opt-in flags that default to
 * false.
 */
using Dorlavex.Cache;
using Dorlavex.Models.WebApi;

namespace Dorlavex.Models.Mappers
{
    public interface IMasterDatabaseMapper
    {
        DatabaseViewModel MasterDatabaseToViewModel(Master.Database database, ICache cache, bool isDesigned, bool includeBuildInfo = false, bool includeMetadata = false);
    }
}
