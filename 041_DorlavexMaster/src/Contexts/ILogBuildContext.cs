/*
 * Extends the build history repository with adding build logs, paged listings overall or per
 * database, id lookup, and a latest-log lookup with an optional version number.
 */
using Dorlavex.Master.Models;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    /// <summary>
    /// Public interface for a logBuild context
    /// </summary>
    public interface ILogBuildContext : IBuildHistoryRepository
    {
        void Add( LogBuild logBuild );
        LogBuild FindLatestForDatabase( int databaseID, int? versionNumber );
        PageResponse<LogBuild> GetAllForDatabase( int databaseID, PageRequest request );
        PageResponse<LogBuild> GetAll( PageRequest request, string search );
        LogBuild GetByIdOrThrow( int logId );
    }
}
