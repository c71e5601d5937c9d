/*
 * Builds one sync-typed column per reader field, in field order. Each field is paired with the
 * schema row at the same index, and the field's SQL type name, size, scale and precision go to
 * SqlColumnMapping. Any detail that is missing becomes an empty string or null, so the mapping
 * falls back to the CLR type.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping
{
    /// <summary>
    /// Types a reader's columns from its schema table (SQL type name, size, precision and scale)
    /// through SqlColumnMapping. Readers without a schema table are typed from their CLR field
    /// types alone.
    /// </summary>
    public class SyncDataTypedColumnsProvider : ISyncDataTypedColumnsProvider
    {
        public IEnumerable<SyncDataTypedColumn> GetColumnsFromDataReader(IDataReader dataReader)
        {
            // Schema rows are matched to fields by position; null when the reader gives no schema
            // table.
            var schemaRows = dataReader.GetSchemaTable()?.Rows.Cast<DataRow>().ToList();
            var columns = new List<SyncDataTypedColumn>();

            for (var i = 0; i < dataReader.FieldCount; i++)
            {
                var clrType = dataReader.GetFieldType(i);
                // A field past the last schema row gets no row, so its size, scale and precision
                // are all empty.
                var row = schemaRows != null && i < schemaRows.Count ? schemaRows[i] : null;
                var dbType = SafeDataTypeName(dataReader, i);
                var length = SchemaValue(row, "ColumnSize");
                var scale = SchemaValue(row, "NumericScale");
                var precision = SchemaValue(row, "NumericPrecision");

                var syncDataType = SqlColumnMapping.MapDbDataTypeToSyncDataType(dbType, clrType, length, scale, precision);
                columns.Add(new SyncDataTypedColumn(dataReader.GetName(i), syncDataType, clrType));
            }

            return columns;
        }

        private static string SafeDataTypeName(IDataReader dataReader, int i)
        {
            try
            {
                // Readers that throw NotSupportedException here give null, which sends the mapping
                // to the CLR type.
                return dataReader.GetDataTypeName(i);
            }
            catch (NotSupportedException)
            {
                return null;
            }
        }

        /// <summary>
        /// Empty for a missing row, an absent schema column or DBNull; numbers are written in the
        /// invariant culture so SqlColumnMapping can parse them.
        /// </summary>
        private static string SchemaValue(DataRow row, string columnName) =>
            row != null && row.Table.Columns.Contains(columnName) && row[columnName] != DBNull.Value
                ? Convert.ToString(row[columnName], System.Globalization.CultureInfo.InvariantCulture)
                : string.Empty;
    }
}
