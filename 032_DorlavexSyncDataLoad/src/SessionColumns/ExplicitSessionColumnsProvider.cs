/*
 * Supplies a caller-given column list as the session columns unchanged, with no database lookup
 * and an empty invalid-column list, so nothing is validated, omitted or reported.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    public class ExplicitSessionColumnsProvider : SessionColumnsProvider
    {
        public ExplicitSessionColumnsProvider(IReadOnlyList<IColumnContract> sessionColumns)
        {
            SessionColumns = sessionColumns;
        }

        private IReadOnlyList<IColumnContract> SessionColumns { get; }

        protected override (IReadOnlyList<IColumnContract> ValidSessionColumns, IEnumerable<InvalidColumnInfo> InvalidColumnInfo) GetValidatedColumns()
        {
            return (SessionColumns, Enumerable.Empty<InvalidColumnInfo>());
        }
    }
}
