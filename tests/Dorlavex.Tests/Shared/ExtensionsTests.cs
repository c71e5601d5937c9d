/*
 * Checks a set of shared extension methods: text truncation, time formatting, end of day for SQL
 * Server, exception messages, constants as a dictionary, and dictionary lookup with a default. It
 * also checks CopyProperties between two classes whose properties partly differ in type.
 */
using System;
using System.Collections.Generic;
using CSharpFunctionalExtensions;
using Shared.Extensions;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class ExtensionsTests
    {
        [Theory]
        [InlineData("abcdef", 10, true, "abcdef")]
        [InlineData("abcdefghij", 6, true, "abc...")]
        [InlineData("abcdefghij", 6, false, "abcdef")]
        public void Truncate_keeps_within_the_limit(string text, int max, bool ellipsis, string expected)
        {
            Assert.Equal(expected, text.Truncate(max, ellipsis));
        }

        [Fact]
        public void Elapsed_time_is_shown_in_total_hours()
        {
            // One day and two hours show as 26 hours rather than rolling over into days.
            Assert.Equal("26:03:04", new TimeSpan(1, 2, 3, 4).ToHHMMSS());
            Assert.Null(Maybe<TimeSpan>.None.FormatSecondsOrDefault("F4"));
            // 1500 ms is 1.5 seconds, printed with the F4 format.
            Assert.Equal("1.5000", Maybe<TimeSpan>.From(TimeSpan.FromMilliseconds(1500)).FormatSecondsOrDefault("F4"));
        }

        [Fact]
        public void End_of_day_fits_sql_server_datetime()
        {
            // 23:59:59.997 is used because SQL Server datetime stores time in steps of 1/300
            // second, so .999 would round up to the next day.
            Assert.Equal(new DateTime(2024, 2, 29, 23, 59, 59, 997), new DateTime(2024, 2, 29, 10, 0, 0).EndOfDayForSqlServer());
        }

        [Fact]
        public void Exception_message_with_inner_exceptions()
        {
            var ex = new Exception("outer", new InvalidOperationException("inner"));

            Assert.Equal("outer", ex.GetMessage());
            // With true, the inner message follows on a new line.
            Assert.Equal("outer" + Environment.NewLine + "inner", ex.GetMessage(true));
            // The trailing line break is dropped and the inner message is joined with a space.
            Assert.Equal("outer inner", new Exception("outer\r\n", new Exception("inner")).GetSanitisedMessage());
        }

        [Fact]
        public void Constants_class_as_dictionary()
        {
            // Keys are the const field names and values are their values; static fields that are
            // not const are left out.
            var dictionary = typeof(SampleConstants).AsDictionary();
            Assert.Equal("ADDED", dictionary["Added"]);
            Assert.False(dictionary.ContainsKey("NotConstant"));
        }

        [Fact]
        public void Dictionary_value_or_default()
        {
            var settings = new Dictionary<string, string> { ["a"] = "1" };
            Assert.Equal("1", settings.ValueOrDefault("a"));
            Assert.Null(settings.ValueOrDefault("b"));
        }

        private class Model
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public int JobStatus { get; set; }
            public DateTime Moment { get; set; }
            public List<string> Tags { get; set; }
        }

        private class Dto
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public int JobStatus { get; set; }
            public DateTime? Moment { get; set; }
            public List<int> Tags { get; set; }
            /// <summary>
            /// Read-only, so nothing can be copied into it.
            /// </summary>
            public string Computed => "x";
        }

        [Fact]
        public void CopyProperties_copies_matching_properties_and_honours_exclusions()
        {
            var model = new Model { ID = 3, Name = "n", JobStatus = 2, Moment = new DateTime(2024, 1, 2), Tags = new List<string> { "a" } };

            // JobStatus is excluded, so its value of 9 survives the copy.
            var dto = new Dto { JobStatus = 9 }.CopyProperties(model, null, new[] { "JobStatus" });

            Assert.Equal(3, dto.ID);
            Assert.Equal("n", dto.Name);
            Assert.Equal(9, dto.JobStatus);
            // DateTime copies into DateTime?, but List<string> is not copied into List<int>, so
            // Tags stays null.
            Assert.Equal(new DateTime(2024, 1, 2), dto.Moment);
            Assert.Null(dto.Tags);
        }

        private static class SampleConstants
        {
            public const string Added = "ADDED";
            public static string NotConstant = "x";
        }
    }
}
