/*
 * Base description of a sync table in the "sync" schema. Derived classes supply the name and
 * columns. This class builds the incremental index definition, reads the live column layout of the
 * table and turns column contracts into SQL column types. Item settings decide the index shape and
 * whether a snapshot time column is added.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Shared.Sql;
using Shared.Sql.Connection;
using Dorlavex.Sync.Entities;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.DataLoad.Item;
using DataCompressionType = Dorlavex.Constants.ETL.DataCompressionType;

namespace Dorlavex.Sync.DataLoad.Tables
{
    public abstract class TableDefinition : ITableDefinition
    {
        protected TableDefinition(IItemEntity item, bool incrementalByKeyIndexing, DataCompressionType dataCompressionType)
        {
            Item = item ?? throw new ArgumentNullException(nameof(item));
            IncrementalByKeyIndexing = incrementalByKeyIndexing;
            DataCompressionType = dataCompressionType;
        }

        public string IncrementalIndexName => "IX_IncrementalDataColumns";

        public IndexInformation IndexDefinition
        {
            get
            {
                // A new object is built on every read, so edits made to a returned definition do
                // not persist.
                var indexInformation = new IndexInformation
                {
                    Name = IncrementalIndexName,
                    ObjectSchema = Schema,
                    ObjectName = TableName,
                    Type = IndexType.Nonclustered
                };

                // The default is a nonclustered index with no columns set; the process type then
                // picks a column-store shape over the incremental columns.
                if (Item.IncrementalProcessType == "ByDate")
                {
                    indexInformation.Columns = Item.GetIncrementalDataColumnNamesAsEnumerable().ToList();
                    indexInformation.IsUnique = false;
                    indexInformation.Type = IndexType.ColumnStore;
                }

                // && binds tighter than ||, so RealTime always gets the unique index. ByKey gets
                // it only when IncrementalByKeyIndexing is true; without it, ByKey keeps the
                // nonclustered default.
                if (Item.IncrementalProcessType == "ByKey" && IncrementalByKeyIndexing || Item.IncrementalProcessType == "RealTime")
                {
                    indexInformation.Columns = Item.GetIncrementalDataColumnNamesAsEnumerable().ToList();
                    indexInformation.IsUnique = true;
                    indexInformation.Type = IndexType.ColumnStore;
                }

                // Converts between the two compression enums by name, ignoring case; a name
                // missing from the Shared.Sql enum falls back to None.
                indexInformation.DataCompressionType = Enum.TryParse(DataCompressionType.ToString(), true, out Shared.Sql.DataCompressionType tmpDataCompressionType) ? tmpDataCompressionType : Shared.Sql.DataCompressionType.None;

                return indexInformation;
            }
        }

        public string LegacyIncrementalIndexName => "IX_" + TableName + "_IncrementalDataColumn";

        public abstract List<(string ColumnName, string DbDataType)> DataColumns { get;  }

        public abstract List<(string ColumnName, string ColumnDefinition)> ColumnDefinitionsForTableCreation { get;  }

        public string Schema => "sync";

        public abstract string QuotedSchemaAndTableName { get; }

        public abstract string TableName { get; }

        protected IItemEntity Item { get; }

        protected DataCompressionType DataCompressionType { get; }

        private bool IncrementalByKeyIndexing { get; }

        public IList<IndexInformation> GetExistingIndexes(IWrappedSqlConnection dbConnection, TimeSpan timeout)
        {
            return dbConnection.GetExistingIndexes(Schema, TableName, timeout);
        }

        public List<(string ColumnName, string DbDataType, string MaxLength)> GetExistingTableColumns(IWrappedSqlConnection dbConnection)
        {
            // "top 0" returns the table's columns without any rows; Read finds nothing, but the
            // schema table still describes every column.
            var query = $"select top 0 * from {QuotedSchemaAndTableName}";

            using (var dbCommand = dbConnection.CreateSqlCommand(query))
            {
                dbCommand.CommandTimeout = 300;
                using (var columnReader = dbCommand.ExecuteReader())
                {
                    // the result will contain no rows, just columns
                    columnReader.Read();
                    // One tuple per column in table order; ColumnSize is returned as text, as read
                    // from the schema row.
                    return
                    (
                        from DataRow r in columnReader.GetSchemaTable().Rows
                        select
                        (
                            r[@"ColumnName"].ToString(),
                            r[@"DataTypeName"].ToString(),
                            r[@"ColumnSize"].ToString()
                        )
                    ).ToList();
                }
            }
        }

        protected List<(string ColumnName, string SqlDataType)> GetDataColumns(IEnumerable<IColumnContract> columns)
        {
            // Keeps the contract order, so the SQL column order follows the session column order.
            var colDefinitions = columns
                    .Select(c => (c.Name, c.Type.TransformDataTypeToSQL()) )
                    .ToList();

            // For snapshot items the SyncMoment column is appended after all contract columns.
            if (Item.IsSnapshot)
            {
                // this column is used to store the time in its own DateTime column when there is also a Moment in dbo
                colDefinitions.Add(("SyncMoment", "datetime"));
            }

            return colDefinitions;
        }
    }
}
