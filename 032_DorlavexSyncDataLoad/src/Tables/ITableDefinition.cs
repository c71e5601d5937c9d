using System;
using System.Collections.Generic;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.Sync.DataLoad.Tables
{
    /// <summary>
    /// Description of a table that holds the rows of one item: its name, columns and incremental index.
    /// </summary>
    public interface ITableDefinition
    {
        string IncrementalIndexName { get; }

        IndexInformation IndexDefinition { get; }

        string LegacyIncrementalIndexName { get; }

        List<(string ColumnName, string DbDataType)> DataColumns { get; }

        List<(string ColumnName, string ColumnDefinition)> ColumnDefinitionsForTableCreation { get; }

        string Schema { get; }

        string QuotedSchemaAndTableName { get; }

        string TableName { get; }

        IList<IndexInformation> GetExistingIndexes(IWrappedSqlConnection dbConnection, TimeSpan timeout);

        List<(string ColumnName, string DbDataType, string MaxLength)> GetExistingTableColumns(IWrappedSqlConnection dbConnection);
    }
}
