/*
 * A staging template for an item loaded incrementally by key, holding its key columns in order.
 */
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.PostSyncActions.StagingItemTemplates
{
    public class IncrementalByKeyStagingItemTemplate : StagingItemTemplate
    {
        public IncrementalByKeyStagingItemTemplate(SyncSourceName targetSourceName, SyncItemName targetItemName, IReadOnlyList<SqlColumnName> incrementalKeyColumns)
            : base(targetSourceName, targetItemName)
        {
            IncrementalKeyColumns = incrementalKeyColumns;

            // SqlColumnNameComparer puts matching names in one group, so fewer groups than entries
            // means a duplicate. For Id, Date, Id that gives 2 groups against 3 entries, and the
            // constructor throws. An empty list passes.
            int distinctIncrementalKeyColumnCount = IncrementalKeyColumns.GroupBy(colName => colName, new SqlColumnNameComparer()).Count();

            if (distinctIncrementalKeyColumnCount < IncrementalKeyColumns.Count)
            {
                throw new ArgumentException("IncrementalKeyColumns cannot have duplicates.");
            }
        }

        public IReadOnlyList<SqlColumnName> IncrementalKeyColumns { get; }
    }
}
