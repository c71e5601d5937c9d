using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping
{
    public interface ISyncDataTypedColumnsProvider
    {
        /// <summary>
        /// The reader's columns in order, typed with sync data types. Reads only the schema, no
        /// rows.
        /// </summary>
        IEnumerable<SyncDataTypedColumn> GetColumnsFromDataReader(IDataReader dataReader);
    }
}
