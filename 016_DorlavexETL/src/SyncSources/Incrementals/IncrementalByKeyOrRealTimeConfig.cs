/*
 * Validates and holds the key columns and optional HWM column shared by by-key and real-time
 * incremental loads. The static factory turns raw DTO strings into column names and picks the
 * concrete subclass from the process type. The base constructor then rejects a null, empty or
 * duplicated key list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;

namespace Dorlavex.ETL.SyncSources.Incrementals
{
    public abstract class IncrementalByKeyOrRealTimeConfig : ILoadTypeConfig
    {
        protected IncrementalByKeyOrRealTimeConfig(IReadOnlyList<SqlColumnName> incrementalKeyColumnNames, Maybe<SqlColumnName> hwmColumn)
        {
            IncrementalKeyColumnNames = incrementalKeyColumnNames ?? throw new ArgumentNullException(nameof(incrementalKeyColumnNames));
            HwmColumn = hwmColumn;

            if (!IncrementalKeyColumnNames.Any())
            {
                throw new ArgumentException("IncrementalKeyColumnNames cannot be empty.");
            }
            
            // Grouping with the column-name comparer merges names that it treats as equal, e.g.
            // keys [A, B, A] give 2 groups against 3 items, so the list is rejected.
            if (IncrementalKeyColumnNames.GroupBy(colName =>colName, new SqlColumnNameComparer()).Count() < IncrementalKeyColumnNames.Count())
            {
                throw new ArgumentException("IncrementalKeyColumnNames cannot have duplicates.");
            }
        }

        public IReadOnlyList<SqlColumnName> IncrementalKeyColumnNames { get; }

        public Maybe<SqlColumnName> HwmColumn { get; }

        public static IncrementalByKeyOrRealTimeConfig FromDtoFields(string incrementalProcessType,
            List<string> incrementalDataColumnNames,
            string hwmColumn)
        {
            if (incrementalDataColumnNames == null)
            {
                throw new ArgumentNullException(nameof(incrementalDataColumnNames));
            }

            var type = (IncrementalProcessType)incrementalProcessType;
            var convertedColumnNames = incrementalDataColumnNames.Select(colName => (SqlColumnName)colName).ToList();

            // Only ByKey and RealTime are accepted; any other process type reaches the exception
            // at the end. The hwm string goes through FromOptional to become the Maybe column.
            if (type == IncrementalProcessType.ByKey)
            {
                return new IncrementalByKeyConfig(convertedColumnNames, SqlColumnName.FromOptional(hwmColumn));
            }

            if (type == IncrementalProcessType.RealTime)
            {
                return new IncrementalByRealTimeConfig(convertedColumnNames, SqlColumnName.FromOptional(hwmColumn));
            }

            throw new ArgumentException(
                $"incrementalProcessType is not " + $"'{IncrementalProcessType.ByKey}' or '{IncrementalProcessType.RealTime}'.");
        }
    }
}
