/*
 * Tests the ETL value objects for column names and incremental settings. SqlColumnName is a Vogen
 * value object that rejects blank names and names over 128 characters. SqlColumnNameComparer
 * matches names without case. The incremental configs are built from DTO fields, turn name lists
 * into SqlColumnName values and throw ArgumentException on lists or types they cannot use.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Dorlavex.ETL;
using Dorlavex.ETL.SyncSources.Incrementals;
using Vogen;
using Xunit;

namespace Dorlavex.Tests.Sync
{
    public class EtlColumnNameTests
    {
        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("   ")]
        public void SqlColumnName_rejects_blank_names(string name)
        {
            // Vogen reports a failed validation from From as ValueObjectValidationException; null,
            // empty and whitespace-only strings all fail.
            Assert.Throws<ValueObjectValidationException>(() => SqlColumnName.From(name));
        }

        [Fact]
        public void SqlColumnName_allows_128_characters_and_no_more()
        {
            // The limit matches SQL Server's 128-character identifier length: 128 passes, 129
            // throws.
            Assert.Equal(128, SqlColumnName.From(new string('a', 128)).Value.Length);
            Assert.Throws<ValueObjectValidationException>(() => SqlColumnName.From(new string('a', 129)));
        }

        [Fact]
        public void Comparer_treats_names_that_differ_only_in_case_as_the_same_column()
        {
            // Equal names must also hash alike for use in sets and dictionaries, so both Equals
            // and GetHashCode are checked across case; a longer name stays distinct.
            var comparer = new SqlColumnNameComparer();
            Assert.True(comparer.Equals(SqlColumnName.From("Amount"), SqlColumnName.From("AMOUNT")));
            Assert.Equal(comparer.GetHashCode(SqlColumnName.From("Amount")), comparer.GetHashCode(SqlColumnName.From("aMOUNT")));
            Assert.False(comparer.Equals(SqlColumnName.From("Amount"), SqlColumnName.From("Amounts")));
        }

        [Fact]
        public void Incremental_by_key_config_from_dto_fields()
        {
            // ByKey with a null high-water-mark column gives an IncrementalByKeyConfig whose
            // HwmColumn is None. RealTime with Modified gives a config whose HwmColumn holds that
            // name.
            var config = IncrementalByKeyOrRealTimeConfig.FromDtoFields("ByKey", new List<string> { "Id", "Line" }, null);

            var byKey = Assert.IsType<IncrementalByKeyConfig>(config);
            Assert.Equal(new[] { "Id", "Line" }, new[] { byKey.IncrementalKeyColumnNames[0].Value, byKey.IncrementalKeyColumnNames[1].Value });
            Assert.Equal(Maybe<SqlColumnName>.None, byKey.HwmColumn);
            Assert.Equal("Modified", IncrementalByKeyOrRealTimeConfig.FromDtoFields("RealTime", new List<string> { "Id" }, "Modified").HwmColumn.GetValueOrThrow().Value);
        }

        /// <summary>
        /// Id and ID count as duplicates because names compare without case. An empty key list and
        /// the ByDate type, which has its own config, also throw.
        /// </summary>
        [Theory]
        [InlineData("ByKey", new[] { "Id", "ID" })]
        [InlineData("ByKey", new string[0])]
        [InlineData("ByDate", new[] { "Id" })]
        public void Incremental_by_key_config_rejects_duplicate_names_empty_lists_and_other_types(string type, string[] names)
        {
            Assert.Throws<ArgumentException>(() => IncrementalByKeyOrRealTimeConfig.FromDtoFields(type, new List<string>(names), null));
        }

        [Fact]
        public void Incremental_by_date_config_takes_exactly_one_column()
        {
            // IncrementalByDateConfig needs exactly one name; two names or none both throw
            // ArgumentException.
            Assert.Equal("Date", IncrementalByDateConfig.FromDtoField(new[] { "Date" }).DateColumnName.Value);
            Assert.Throws<ArgumentException>(() => IncrementalByDateConfig.FromDtoField(new[] { "A", "B" }));
            Assert.Throws<ArgumentException>(() => IncrementalByDateConfig.FromDtoField(new string[0]));
        }
    }
}
