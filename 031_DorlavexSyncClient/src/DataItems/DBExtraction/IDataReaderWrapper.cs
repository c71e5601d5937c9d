using System;
using System.Collections.Generic;
using System.Data;

namespace Dorlavex.Sync.Client.DataItems.DBExtraction
{
    /// <summary>
    /// Owns the data reader of a query data item's extraction and describes its columns.
    /// </summary>
    public interface IDataReaderWrapper : IDisposable
    {
        IDataReader EnclosedDataReader { get; }

        List<Column> GetColumnsMetadata();
    }
}
