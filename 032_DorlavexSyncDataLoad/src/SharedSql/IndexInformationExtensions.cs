/*
 * Reads the indexes of one table into IndexInformation objects. A single catalog query returns one
 * row per index key column, and GetExistingIndexes groups those rows by index name into one object
 * each. It maps the type description and the compression text onto the enums.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

namespace Shared.Sql.Connection
{
    /// <summary>
    /// Reads the indexes of a table from the catalog views.
    /// </summary>
    public static class IndexInformationExtensions
    {
        /// <summary>
        /// i.type &gt; 0 leaves out the heap; the left joins keep indexes that have no key column,
        /// included columns are skipped, key_ordinal orders each index's columns, and compression
        /// comes from one partition, or NONE if there is none.
        /// </summary>
        private const string EXISTING_INDEXES_SQL = @"
select i.name as IndexName, i.type_desc as TypeDesc, i.is_unique as IsUnique, c.name as ColumnName,
       isnull(p.data_compression_desc, 'NONE') as DataCompression
from sys.indexes i
join sys.objects o on o.object_id = i.object_id
join sys.schemas s on s.schema_id = o.schema_id
left join sys.index_columns ic on ic.object_id = i.object_id and ic.index_id = i.index_id and ic.is_included_column = 0
left join sys.columns c on c.object_id = ic.object_id and c.column_id = ic.column_id
outer apply (select top 1 data_compression_desc from sys.partitions pp where pp.object_id = i.object_id and pp.index_id = i.index_id) p
where s.name = @schema and o.name = @table and i.type > 0
order by i.name, ic.key_ordinal";

        public static IList<IndexInformation> GetExistingIndexes(this IWrappedSqlConnection connection, string schema, string tableName, TimeSpan timeout)
        {
            var table = connection.DataTable(EXISTING_INDEXES_SQL, timeout,
                new SqlParameter("@schema", schema), new SqlParameter("@table", tableName));

            return table.Rows.Cast<DataRow>()
                .GroupBy(r => (string)r["IndexName"])
                .Select(g =>
                {
                    var first = g.First();
                    // Any description containing COLUMNSTORE maps to ColumnStore, exactly
                    // CLUSTERED maps to Clustered, and anything else, such as NONCLUSTERED or XML,
                    // maps to Nonclustered.
                    var typeDesc = (string)first["TypeDesc"];
                    // Null column names from the left join are dropped, so an index with no key
                    // columns gets an empty list; the compression text parses case-insensitively,
                    // for example PAGE gives Page, and unknown text gives None.
                    return new IndexInformation
                    {
                        Name = g.Key,
                        ObjectSchema = schema,
                        ObjectName = tableName,
                        IsUnique = Convert.ToBoolean(first["IsUnique"]),
                        Type = typeDesc.Contains("COLUMNSTORE") ? IndexType.ColumnStore
                            : typeDesc == "CLUSTERED" ? IndexType.Clustered
                            : IndexType.Nonclustered,
                        Columns = g.Where(r => r["ColumnName"] != DBNull.Value).Select(r => (string)r["ColumnName"]).ToList(),
                        DataCompressionType = Enum.TryParse((string)first["DataCompression"], true, out DataCompressionType compression) ? compression : DataCompressionType.None
                    };
                })
                .ToList();
        }
    }
}
