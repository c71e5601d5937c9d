/*
 * Tests the column checks for sync items. ValidateColumns is an extension over a list of column
 * contracts that returns only the failing columns, keyed by list index, each with one reason.
 * ValidationHelpers.ValidateColumnType decides whether a type string is a recognised sync data
 * type code, and the theory cases fix its length and scale ranges.
 */
using System.Collections.Generic;
using Dorlavex.Sync.CrossRuntime.ColumnContract;
using Dorlavex.Sync.CrossRuntime.WebApi;
using Xunit;

namespace Dorlavex.Tests.Sync
{
    public class ColumnContractValidationTests
    {
        /// <summary>
        /// Wraps a name and a type code as the contract type that ValidateColumns takes.
        /// </summary>
        private static IColumnContract Col(string name, string type) => new ColumnDto { Name = name, Type = type };

        [Fact]
        public void ValidateColumns_maps_each_invalid_column_to_its_first_broken_rule()
        {
            // Index 2 clashes with index 0 only if names are compared trimmed and without case.
            // The later column is the one reported, and valid columns such as 0 and 6 are absent
            // from the result.
            var columns = new List<IColumnContract>
            {
                Col("Id", "N0"),
                Col(" ", "T50"),
                Col(" id ", "N0"),
                Col("Skipped", "X"),
                Col("Shape", "X:geometry"),
                Col("Odd", "Q"),
                Col("Amount", "N2"),
            };

            var result = columns.ValidateColumns();

            // A bare X reads as Excluded and X with a type after the colon as UnsupportedX, while
            // an unknown code such as Q is InvalidDataType.
            Assert.Equal(new Dictionary<int, InvalidColumnReason>
            {
                [1] = InvalidColumnReason.BlankColumn,
                [2] = InvalidColumnReason.DuplicateColumnNames,
                [3] = InvalidColumnReason.Excluded,
                [4] = InvalidColumnReason.UnsupportedX,
                [5] = InvalidColumnReason.InvalidDataType,
            }, result);
        }

        /// <summary>
        /// T takes a length from 1 to 8000 or none, U up to 4000, and N a scale of 6 but not 19.
        /// Codes are case-sensitive, and X forms, empty and null fail.
        /// </summary>
        [Theory]
        [InlineData("T", true)]
        [InlineData("T8000", true)]
        [InlineData("T8001", false)]
        [InlineData("T0", false)]
        [InlineData("U4000", true)]
        [InlineData("U4001", false)]
        [InlineData("N6", true)]
        [InlineData("N19", false)]
        [InlineData("NB", true)]
        [InlineData("UI", true)]
        [InlineData("D2SCZ", true)]
        [InlineData("B", true)]
        [InlineData("t50", false)]
        [InlineData("X:geometry", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void ValidateColumnType_accepts_only_sync_data_type_codes(string type, bool expected)
        {
            Assert.Equal(expected, ValidationHelpers.ValidateColumnType(type));
        }
    }
}
