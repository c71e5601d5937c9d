/*
 * Declares reads of build history for one database id, and of build summaries for a set of
 * database ids.
 */
using System.Collections.Generic;
using Dorlavex.Master.Helpers.DatabaseBuild;

namespace Dorlavex.Master.Contexts
{
    public interface IBuildHistoryRepository
    {
        IBuildHistory GetBuildHistory( int databaseID );
        IBuildSummaries GetBuildSummaries( IEnumerable<int> databaseIds );
    }
}
