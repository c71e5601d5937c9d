/*
 * Tests the pipe-delimited reader, the numbered multi-part file lister and the choice of culture
 * for a user. Read wraps a string in a DelimitedFile with '|' as the delimiter, hands every
 * reported problem to the errors list's Add method, and turns each parsed line into an array of
 * its fields. The reading tests then compare those arrays and the error texts. The multi-part test
 * writes real files into a new temp directory and deletes it in finally, even when an assertion
 * fails.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Shared.FileParsing;
using Shared.Helpers;
using Xunit;

namespace Dorlavex.Tests.Shared
{
    public class FileParsingTests
    {
        /// <summary>
        /// The reader comes from a factory lambda, so DelimitedFile can open its own StringReader
        /// when it is enumerated. Problems go to the callback instead of being thrown, so a test
        /// sees the error texts beside the rows that still parsed.
        /// </summary>
        private static (List<string[]> rows, List<string> errors) Read(string text, bool hasHeaderRow = false)
        {
            var errors = new List<string>();
            var rows = new DelimitedFile(() => new StringReader(text), new DelimitedFileOptions("|", hasHeaderRow), errors.Add)
                .Select(l => l.Fields.ToArray()).ToList();
            return (rows, errors);
        }

        [Fact]
        public void Reads_the_sync_writers_quoted_fields_keeping_delimiters_quotes_and_line_breaks()
        {
            // Traced: the header row is skipped, the quoted note runs past its CRLF so two
            // physical lines make one record, the blank line gives no row, and the trailing pipe
            // in "plain|" gives an empty second field.
            var (rows, errors) = Read("\"Name\"|\"Notes\"\r\n\"a|b\"|\"say \"\"hi\"\"\r\nthen go\"\r\n\r\nplain|\n", hasHeaderRow: true);

            Assert.Empty(errors);
            Assert.Equal(new[] { new[] { "a|b", "say \"hi\"\r\nthen go" }, new[] { "plain", "" } }, rows);
        }

        [Theory]
        [InlineData("\"ok\"|1\n\"bad\"x|2\n\"fine\"|3", "Line 2: unexpected text after a closing quote at character 6.")]
        [InlineData("\"ok\"|1\n\"open|2", "Line 2: a quoted field is not closed.")]
        public void A_malformed_record_is_reported_with_its_line_and_skipped(string text, string error)
        {
            var (rows, errors) = Read(text);

            Assert.Equal(new[] { error }, errors);
            Assert.Equal(new[] { "ok", "1" }, rows[0]);
            // Only the first case has a good record after the bad one, so it expects two rows. The
            // unclosed quote in the second case runs to the end of the text and leaves one.
            Assert.Equal(text.Contains("fine") ? 2 : 1, rows.Count);
        }

        [Fact]
        public void Lists_the_numbered_parts_in_order_up_to_the_first_gap()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                // Part 3 is not written, so the listing is expected to stop after part 2 and never
                // reach part 4.
                foreach (var n in new[] { 0, 1, 2, 4 })
                    File.WriteAllText(Path.Combine(dir, $"Orders.{n}.csv"), n.ToString());

                var parts = new MultiPartFile(Path.Combine(dir, "Orders.0.csv")).ToList();

                Assert.Equal(new[] { 0, 1, 2 }, parts.Select(p => p.Number));
                using (var reader = parts[2].CreateStreamReader())
                    Assert.Equal("2", reader.ReadToEnd());
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Theory]
        [InlineData("en-US", "en-GB", "en-US")]
        [InlineData("", "en-US", "en-US")]
        [InlineData(null, null, "en-GB")]
        [InlineData("fr-FR", "en-US", "en-GB")]
        public void A_user_is_written_to_in_their_language_else_the_default(string language, string defaultLanguage, string expected)
        {
            Assert.Equal(expected, CultureResolver.GetCulture(language, defaultLanguage));
        }
    }
}
