/*
 * Checks the option facades that keep single values in the Options table through a fake
 * connection. A one-row fake returns the stored string on reads and keeps whatever the upsert's
 * newValue parameter was, so a test can write a value and read it back. The tests cover the fixed
 * date format of the ModifiedOn options and null and bad values for the build version. They also
 * cover the insert-then-raise writes of the real-time sequence.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using CSharpFunctionalExtensions;
using Dorlavex.Database.Options;
using Xunit;

namespace Dorlavex.Tests.Database
{
    public class OptionFacadeTests
    {
        // A one-row Options table: the fake answers reads with the stored string and keeps what
        // the upsert writes.
        private static (FakeSqlConnection Fake, Func<object> Stored) OptionsTable(string storedValue)
        {
            // A captured local, so the answer lambda and the returned getter both see every later
            // write.
            object stored = storedValue;
            var fake = new FakeSqlConnection();
            fake.Answer = (method, args) =>
            {
                if (method == "StringOrDefault") return stored as string;
                if (method == "ExecuteSqlCommand")
                {
                    // Takes newValue from the most recently recorded call, this write, and stores
                    // null when that parameter is absent.
                    stored = fake.Calls.Last().Parameters.TryGetValue("newValue", out var value) ? value : null;
                    return 1;
                }
                return null;
            };
            // Returns a getter rather than the value, so each test reads what the facade last
            // wrote.
            return (fake, () => stored);
        }

        [Fact]
        public void ModifiedOnIsStoredAndReadBackInItsFixedFormat()
        {
            var (fake, stored) = OptionsTable(null);
            var facade = new DatabaseModifiedOnFacade(fake.Connection);

            // With no stored value the read returns null, before anything is written.
            Assert.Null(facade.GetValue());
            facade.SetValue(new DateTime(2024, 2, 29, 13, 45, 7));

            // The date is written with zero-padded fields and no T, e.g. 29 Feb 2024 13:45:07
            // becomes "2024-02-29 13:45:07".
            Assert.Equal("2024-02-29 13:45:07", stored());
            // The last call is the upsert, keyed by the option name "ModifiedOn".
            Assert.Equal("ModifiedOn", fake.Calls.Last().Parameters["id"]);
            Assert.Equal(new DateTime(2024, 2, 29, 13, 45, 7), facade.GetValue());
        }

        // A culture with another calendar (Thai Buddhist) must not change what is stored.
        [Fact]
        public void PostBuildModifiedOnIgnoresTheCurrentCulture()
        {
            var (fake, stored) = OptionsTable(null);
            var previous = Thread.CurrentThread.CurrentCulture;
            // The culture is restored in finally, so a failed write does not leave the thread in
            // th-TH for later tests.
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("th-TH");
            try
            {
                new DatabasePostBuildModifiedOnFacade(fake.Connection).SetValue(new DateTime(2024, 5, 1, 8, 0, 0));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
            // The stored year stays 2024, so the write does not follow the thread's culture.
            Assert.Equal("2024-05-01 08:00:00", stored());
        }

        [Theory]
        [InlineData("not a date")]
        [InlineData("01/05/2024 08:00")]
        public void ADateInAnotherFormatReadsAsNull(string raw)
        {
            // Both the facade's read and the static converter turn a value outside the fixed
            // format into null instead of throwing.
            Assert.Null(new DatabaseModifiedOnFacade(OptionsTable(raw).Fake.Connection).GetValue());
            Assert.Null(DatabasePostBuildModifiedOnFacade.ConvertValueToNullableDateTime(raw));
        }

        [Fact]
        public void NextGenBuildVersionMapsNoneToSqlNullAndWrapsBadValues()
        {
            // A stored "-42" reads back as a present -42.
            var (fake, stored) = OptionsTable("-42");
            var facade = new DatabaseNextGenBuildVersionFacade(fake.Connection);
            Assert.Equal(Maybe<long>.From(-42), facade.GetValue());

            facade.SetValue(Maybe<long>.None);
            // Writing None stores DBNull, not an empty string or zero.
            Assert.Equal(DBNull.Value, stored());
            Assert.Equal(Maybe<long>.None, new DatabaseNextGenBuildVersionFacade(OptionsTable(null).Fake.Connection).GetValue());

            // "1 000" cannot be parsed, so the read throws the conversion exception; it keeps the
            // raw text and wraps the FormatException.
            var error = Assert.Throws<OptionValueConversionException>(
                () => new DatabaseNextGenBuildVersionFacade(OptionsTable("1 000").Fake.Connection).GetValue());
            Assert.Equal("1 000", error.Value);
            Assert.IsType<FormatException>(error.InnerException);
        }

        [Fact]
        public void DeleteRemovesTheRowOfItsKey()
        {
            var (fake, _) = OptionsTable("x");
            new DatabaseModifiedOnFacade(fake.Connection).DeleteValue();
            // Delete makes exactly one call, a DELETE on Options keyed by "ModifiedOn".
            Assert.StartsWith("DELETE [Options]", fake.Calls.Single().Sql);
            Assert.Equal("ModifiedOn", fake.Calls.Single().Parameters["id"]);
        }

        // The real-time sequence inserts its first value (null counts as 0) and afterwards only
        // updates upward, in SQL.
        [Theory]
        [InlineData(false, null, "insert into [Options]", 0)]
        [InlineData(true, 17, "update [Options]", 17)]
        public void LatestRealTimeSequenceInsertsOnceThenOnlyMovesUp(bool exists, int? value, string sqlStart, int written)
        {
            // "Boolean" answers whether the row already exists; every other call gets 1.
            var fake = new FakeSqlConnection { Answer = (method, args) => method == "Boolean" ? (object)exists : 1 };
            new DatabaseLatestRealTimeSequenceFacade(7, fake.Connection).SetValue(value);

            var write = fake.Calls.Last();
            // With no row the facade inserts, and a null value is written as 0. With a row it
            // updates and writes 17.
            Assert.StartsWith(sqlStart, write.Sql);
            // The option key is built from the constructor number, e.g. 7 gives
            // "LatestRealTimeSequenceNumber_7".
            Assert.Equal("LatestRealTimeSequenceNumber_7", write.Parameters["id"]);
            Assert.Equal(written, write.Parameters["highestSequenceForAcceptedData"]);
            if (exists)
                Assert.Contains("< @highestSequenceForAcceptedData", write.Sql);
        }

        [Theory]
        [InlineData(12, 12)]
        [InlineData(null, null)]
        public void LatestRealTimeSequenceReadsAnIntegerOrNull(int? scalar, int? expected)
        {
            // Every call gets the same answer: the integer when one is given, otherwise DBNull,
            // which should read as null.
            var fake = new FakeSqlConnection { Answer = (method, args) => scalar.HasValue ? (object)scalar.Value : DBNull.Value };
            Assert.Equal(expected, new DatabaseLatestRealTimeSequenceFacade(3, fake.Connection).GetValue());
        }
    }
}
