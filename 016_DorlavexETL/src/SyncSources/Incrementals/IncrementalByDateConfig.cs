/*
 * Holds the single date column that drives an incremental-by-date load. It can be built directly,
 * or from a DTO list of column names that must contain exactly one entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ETL.SyncSources.Incrementals
{
    public class IncrementalByDateConfig : ILoadTypeConfig
    {
        public IncrementalByDateConfig(SqlColumnName dateColumnName)
        {
            DateColumnName = dateColumnName;
        }

        public SqlColumnName DateColumnName { get; }

        public static IncrementalByDateConfig FromDtoField(IEnumerable<string> incrementalDataColumnNames)
        {
            // Zero names or several names are rejected here, so the Single call below cannot fail
            // on count.
            if (incrementalDataColumnNames.Count() != 1)
            {
                throw new ArgumentException("incrementalDataColumnNames must contain one column for incremental by date.");
            }

            return new IncrementalByDateConfig((SqlColumnName)incrementalDataColumnNames.Single());
        }
    }
}
