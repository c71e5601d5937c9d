using System.Collections.Generic;

namespace Dorlavex.Sync.DataLoad.Tables
{
    /// <summary>
    /// The stored table of an item.
    /// </summary>
    public interface IPersistedTable : ITableDefinition
    {
        void ApplyOptimisedColumnLengths(List<(string columnName, int maxLength)> optimisedColumns);
    }
}
