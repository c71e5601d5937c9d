/*
 * Two concrete load configs, by key and by real time, that add nothing of their own. Each passes
 * its key column list and optional HWM column straight to the shared base, so the base's null,
 * empty and duplicate checks apply to both.
 */
using System.Collections.Generic;
using CSharpFunctionalExtensions;

namespace Dorlavex.ETL.SyncSources.Incrementals
{
    public class IncrementalByKeyConfig : IncrementalByKeyOrRealTimeConfig
    {
        public IncrementalByKeyConfig(
            IReadOnlyList<SqlColumnName> incrementalKeyColumnNames,
            Maybe<SqlColumnName> hwmColumn
        ) : base(incrementalKeyColumnNames, hwmColumn)
        {
        }
    }

    public class IncrementalByRealTimeConfig : IncrementalByKeyOrRealTimeConfig
    {
        public IncrementalByRealTimeConfig(
            IReadOnlyList<SqlColumnName> incrementalKeyColumnNames,
            Maybe<SqlColumnName> hwmColumn
        ) : base(incrementalKeyColumnNames, hwmColumn)
        {
        }
    }
}
