/*
 * Tests the two routes to sync type codes. SqlColumnMapping turns a SQL Server type name with its
 * length and scale into a code. SyncDataTypedColumnsProvider reads a data reader's schema to give
 * each column a name, a code and a CLR type. Both yield the same code forms, such as T, U, N, NB,
 * B, D2SCZ, UI and X with a type name.
 */
using System;
using System.Data;
using System.Linq;
using Dorlavex.Sync.CrossRuntime.ColumnContract.Mapping;
using Xunit;

namespace Dorlavex.Tests.Sync
{
    public class ColumnMappingTests
    {
        /// <summary>
        /// Length -1 and nvarchar 5000 drop the length, giving bare T or U. Decimal with scale 2 is
        /// N2, but scale 8 becomes F. Type names match without case, and an unmapped type becomes
        /// X: with its name.
        /// </summary>
        [Theory]
        [InlineData("varchar", "50", "", "T50")]
        [InlineData("varchar", "-1", "", "T")]
        [InlineData("nvarchar", "200", "", "U200")]
        [InlineData("NVARCHAR", "5000", "", "U")]
        [InlineData("decimal", "", "2", "N2")]
        [InlineData("decimal", "", "8", "F")]
        [InlineData("money", "", "", "N4")]
        [InlineData("bigint", "", "", "NB")]
        [InlineData("bit", "", "", "B")]
        [InlineData("datetime2", "", "", "D2SCZ")]
        [InlineData("uniqueidentifier", "", "", "UI")]
        [InlineData("geometry", "", "", "X:geometry")]
        public void MapDbDataTypeToSyncDataType_maps_sql_types(string dbType, string length, string scale, string expected)
        {
            // The second argument is null and the last empty in every case; only type, length and
            // scale vary.
            Assert.Equal(expected, SqlColumnMapping.MapDbDataTypeToSyncDataType(dbType, null, length, scale, ""));
        }

        [Fact]
        public void GetColumnsFromDataReader_types_columns_from_the_reader_schema()
        {
            // An in-memory DataTable's reader supplies the schema: each column's .NET type and,
            // for Name, a MaxLength of 20.
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add(new DataColumn("Name", typeof(string)) { MaxLength = 20 });
            table.Columns.Add("When", typeof(DateTime));
            table.Columns.Add("Key", typeof(Guid));
            table.Columns.Add("Blob", typeof(byte[]));

            using (var reader = table.CreateDataReader())
            {
                var columns = new SyncDataTypedColumnsProvider().GetColumnsFromDataReader(reader).ToList();

                Assert.Equal(new[] { "Id", "Name", "When", "Key", "Blob" }, columns.Select(c => c.Name));
                // int gives N0, a string of MaxLength 20 gives U20, DateTime gives D2SCZ and Guid
                // gives UI. byte[] has no code and becomes X: with the CLR type's short name.
                Assert.Equal(new[] { "N0", "U20", "D2SCZ", "UI", "X:Byte[]" }, columns.Select(c => c.Type));
                Assert.Equal(typeof(Guid), columns[3].ClrType);
            }
        }
    }
}
