/*
 * Calls the GetColumns extension on a FakeSqlConnection that answers with an in-memory DataTable
 * shaped like an INFORMATION_SCHEMA.COLUMNS result. The tests check the order of the columns
 * returned and the SQL text and parameters the fake recorded. They also check how DATA_TYPE
 * strings map to ColumnType, and what an empty catalog gives.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Dorlavex.ETL;
using Dorlavex.Tests.Database;
using Shared.Sql;
using Xunit;

namespace Dorlavex.Tests.MasterDatabases
{
    /// <summary>
    /// GetColumns (what the design facade maps data-item columns from): the catalog query it sends and
    /// how SQL Server type names become ColumnType, answered by a fake connection (no SQL Server here).
    /// </summary>
    public class GetColumnsTests
    {
        /// <summary>
        /// Builds the table with COLUMN_NAME and DATA_TYPE columns, one row per pair, in the order
        /// given.
        /// </summary>
        private static FakeSqlConnection Catalog(params (string name, string type)[] columns)
        {
            var table = new DataTable();
            table.Columns.Add("COLUMN_NAME", typeof(string));
            table.Columns.Add("DATA_TYPE", typeof(string));
            foreach (var (name, type) in columns)
            {
                table.Rows.Add(name, type);
            }

            // The fake returns the table only for a call named DataTable; every other call gets
            // null.
            return new FakeSqlConnection { Answer = (method, args) => method == "DataTable" ? table : null };
        }

        [Fact]
        public void ReadsTheTablesColumnsInTableOrderWithParameters()
        {
            var fake = Catalog(("ID", "int"), ("Customer Name", "nvarchar"), ("Amount", "decimal"));

            // The table name is the first argument and the schema the second, as the recorded
            // @table and @schema parameters show.
            var columns = fake.Connection.GetColumns("Item_12", "sync");

            Assert.Equal(new[] { "ID", "Customer Name", "Amount" }, columns.Select(c => c.Name.Value));
            // nvarchar maps to NText, while ntext itself maps to TinyText in the theory below.
            Assert.Equal(new List<ColumnType> { ColumnType.Int, ColumnType.NText, ColumnType.Decimal }, columns.Select(c => c.Type).ToList());
            var call = Assert.Single(fake.Calls);
            Assert.Contains("INFORMATION_SCHEMA.COLUMNS", call.Sql);
            Assert.Contains("order by [ORDINAL_POSITION]", call.Sql);
            Assert.Equal("sync", call.Parameters["@schema"]);
            Assert.Equal("Item_12", call.Parameters["@table"]);
        }

        /// <summary>
        /// The rows include the upper-case DATETIMEOFFSET, so matching ignores case. They also
        /// include sql_variant, which falls back to Unknown.
        /// </summary>
        [Theory]
        [InlineData("varchar", ColumnType.AnsiText)]
        [InlineData("char", ColumnType.AnsiText)]
        [InlineData("nchar", ColumnType.NText)]
        [InlineData("ntext", ColumnType.TinyText)]
        [InlineData("bit", ColumnType.Bit)]
        [InlineData("bigint", ColumnType.BigInt)]
        [InlineData("numeric", ColumnType.Decimal)]
        [InlineData("float", ColumnType.Float)]
        [InlineData("money", ColumnType.Money)]
        [InlineData("date", ColumnType.Date)]
        [InlineData("datetime", ColumnType.DateTime)]
        [InlineData("datetime2", ColumnType.DateTime2)]
        [InlineData("DATETIMEOFFSET", ColumnType.DateTimeOffset)]
        [InlineData("smalldatetime", ColumnType.SmallDateTime)]
        [InlineData("uniqueidentifier", ColumnType.UniqueIdentifier)]
        [InlineData("varbinary", ColumnType.Binary)]
        [InlineData("xml", ColumnType.Xml)]
        [InlineData("sql_variant", ColumnType.Unknown)]
        public void MapsSqlServerTypeNames(string dataType, ColumnType expected)
        {
            var column = Catalog(("C", dataType)).Connection.GetColumns("T", "sync").Single();

            Assert.Equal(expected, column.Type);
        }

        [Fact]
        public void AMissingTableHasNoColumns()
        {
            // With no catalog rows the result is an empty sequence, not an error.
            Assert.Empty(Catalog().Connection.GetColumns("Missing", "sync"));
        }
    }
}
