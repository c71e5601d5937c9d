using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.ColumnContract;

namespace Dorlavex.Sync.DataLoad.SessionColumns
{
    /// <summary>
    /// The columns of a load session, split into the valid ones and those left out with their reason.
    /// </summary>
    public interface ISessionColumnsProvider
    {
        IReadOnlyList<IColumnContract> ValidSessionColumns { get; }

        IEnumerable<InvalidColumnInfo> InvalidColumnInfo { get; }
    }
}
