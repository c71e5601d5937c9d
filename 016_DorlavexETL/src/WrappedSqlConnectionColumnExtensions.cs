using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Shared.Sql;
using Shared.Sql.Connection;

namespace Dorlavex.ETL
{
    /// <summary>
    /// Reads a table's columns from the catalog of the connection's current database.
    /// </summary>
    public static class WrappedSqlConnectionColumnExtensions
    {
        /// <summary>
        /// The table's columns in their table order (a column's index is its position in the table), each
        /// with its SQL Server type mapped to <see cref="ColumnType"/>. A table that does not exist gives an
        /// empty list.
        /// </summary>
        public static IList<Column> GetColumns(this IWrappedSqlConnection connection, string tableName, string schema)
        {
            var table = connection.DataTable(
                "select [COLUMN_NAME], [DATA_TYPE] from INFORMATION_SCHEMA.COLUMNS where [TABLE_SCHEMA] = @schema and [TABLE_NAME] = @table order by [ORDINAL_POSITION]",
                new SqlParameter("@schema", schema), new SqlParameter("@table", tableName));

            return table.Rows.Cast<DataRow>()
                .Select(row => new Column(SqlColumnName.From((string)row[0]), ToColumnType((string)row[1])))
                .ToList();
        }

        /// <summary>
        /// Maps a type name as INFORMATION_SCHEMA.COLUMNS.DATA_TYPE gives it (no length or precision);
        /// types with no <see cref="ColumnType"/> counterpart (sql_variant, geography, timestamp...) are Unknown.
        /// </summary>
        private static ColumnType ToColumnType(string dataType)
        {
            switch (dataType.ToLowerInvariant())
            {
                case "char":
                case "varchar":
                    return ColumnType.AnsiText;
                case "nchar":
                case "nvarchar":
                    return ColumnType.NText;
                case "text":
                case "ntext":
                    return ColumnType.TinyText;
                case "bit":
                    return ColumnType.Bit;
                case "tinyint":
                    return ColumnType.TinyInt;
                case "smallint":
                    return ColumnType.SmallInt;
                case "int":
                    return ColumnType.Int;
                case "bigint":
                    return ColumnType.BigInt;
                case "decimal":
                case "numeric":
                    return ColumnType.Decimal;
                case "float":
                    return ColumnType.Float;
                case "real":
                    return ColumnType.Real;
                case "money":
                    return ColumnType.Money;
                case "smallmoney":
                    return ColumnType.SmallMoney;
                case "date":
                    return ColumnType.Date;
                case "datetime":
                    return ColumnType.DateTime;
                case "datetime2":
                    return ColumnType.DateTime2;
                case "datetimeoffset":
                    return ColumnType.DateTimeOffset;
                case "smalldatetime":
                    return ColumnType.SmallDateTime;
                case "time":
                    return ColumnType.Time;
                case "uniqueidentifier":
                    return ColumnType.UniqueIdentifier;
                case "binary":
                case "varbinary":
                case "image":
                    return ColumnType.Binary;
                case "xml":
                    return ColumnType.Xml;
                default:
                    return ColumnType.Unknown;
            }
        }
    }
}
