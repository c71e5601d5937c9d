/*
 * Supplies session columns taken from the column definitions that a parts provider returns for an
 * item and a parts version. The provider is built lazily, on the first call to
 * GetValidatedColumns.
 */
using System.Collections.Generic;
using Dorlavex.Master.Abstractions;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.DataLoad.SessionColumns;
using Dorlavex.Sync.Entities;

namespace Dorlavex.Sync.Processing.Item.ProcessItemCommand
{
    class PartFileBasedSessionColumnsProvider : SessionColumnsProvider
    {
        public PartFileBasedSessionColumnsProvider(IItemEntity item, long? partsVersion, System.Lazy<IItemProcessingPartsProvider> lazyPartsProvider)
        {
            Item = item;
            PartsVersion = partsVersion;
            LazyPartsProvider = lazyPartsProvider;
        }

        private IItemEntity Item { get; }
        private long? PartsVersion { get; }
        /// <summary>
        /// Lazy, so the parts provider is only created when columns are first requested.
        /// </summary>
        private System.Lazy<IItemProcessingPartsProvider> LazyPartsProvider { get; }

        protected override (IReadOnlyList<IColumnContract> ValidSessionColumns, IEnumerable<InvalidColumnInfo> InvalidColumnInfo) GetValidatedColumns()
        {
            // The invalid-column list is always empty here; the definitions come from
            // GetValueOrThrow and are returned as the valid columns.
            return (LazyPartsProvider.Value.GetColumnDefinitions(Item, PartsVersion).GetValueOrThrow(), System.Linq.Enumerable.Empty<InvalidColumnInfo>());
        }
    }
}
