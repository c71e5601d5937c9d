/*
 * Base for column providers: subclasses compute the valid and invalid columns in
 * GetValidatedColumns, and both public properties read one shared result that is computed on first
 * access.
 */
using System;
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    public abstract class SessionColumnsProvider : ISessionColumnsProvider
    {
        protected abstract (IReadOnlyList<IColumnContract> ValidSessionColumns, IEnumerable<InvalidColumnInfo> InvalidColumnInfo) GetValidatedColumns();

        private readonly Lazy<(IReadOnlyList<IColumnContract> ValidSessionColumns, IEnumerable<InvalidColumnInfo> InvalidColumnInfo)> _lazyValidatedColumns;

        protected SessionColumnsProvider()
        {
            // The delegate is only stored here, so GetValidatedColumns runs after the derived
            // constructor has set its fields. Lazy's default mode runs it at most once across
            // threads and also caches any exception it throws.
            _lazyValidatedColumns = new Lazy<(IReadOnlyList<IColumnContract> ValidSessionColumns, IEnumerable<InvalidColumnInfo> InvalidColumnInfo)>(GetValidatedColumns);
        }

        public IReadOnlyList<IColumnContract> ValidSessionColumns => ValidatedColumns.ValidSessionColumns;
        public IEnumerable<InvalidColumnInfo> InvalidColumnInfo => ValidatedColumns.InvalidColumnInfo;

        private (IReadOnlyList<IColumnContract> ValidSessionColumns, IEnumerable<InvalidColumnInfo> InvalidColumnInfo) ValidatedColumns => _lazyValidatedColumns.Value;
    }
}
