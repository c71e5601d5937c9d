/*
 * Tests turning a CSV file into upload parts. FileDataItemPartGenerator reads the file, types its
 * columns from the header and writes rows to a part with an MD5. Values that break their column
 * type go to an invalid-values log and count as warnings. InvalidValuesLogFileStreamWriterProvider
 * supplies the log writers and decides whether a log is appended to or started afresh.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Dorlavex.Sync.Client;
using Dorlavex.Sync.Client.ParametersProvider;
using Shared.EventBus;
using Xunit;

namespace Dorlavex.Tests.SyncClient
{
    public class FilePartGenerationTests
    {
        [Fact]
        public void Csv_source_is_read_into_a_part_with_the_detected_columns_and_its_md5()
        {
            using (var folder = new TempFolder())
            using (var logProvider = new InvalidValuesLogFileStreamWriterProvider(null))
            {
                var csv = folder.File("sales.csv");
                // A header entry may carry a type code before a colon, as in N0:Units.
                File.WriteAllText(csv, "Region,N0:Units,Note\nNorth,12,first\nSouth,7,second\n");
                var item = new FileDataItem(csv, true, null, false) { Name = "sales" };

                var parts = Parts.Generate(new FileDataItemPartGenerator(item, new WarningsLogger(), new NoOpParametersProvider(),
                    folder.File("invalid.txt"), logProvider, new EventBus()));

                // Units keeps its declared N0 and loses the prefix from its name; untyped Region
                // and Note get U.
                Assert.Equal(new[] { "Region:U", "Units:N0", "Note:U" }, item.Columns.Select(c => c.Name + ":" + c.Type));
                var part = Assert.Single(parts).ItemPart;
                // One small file fills a single part, index 0, named after the item with the index
                // and a psv extension. Its three lines are the header and two rows.
                Assert.Equal(0, part.Index);
                Assert.Equal("sales.0.psv", part.PartFileName);
                var lines = Parts.Lines(parts[0]);
                Assert.Equal(3, lines.Length);
                Assert.Contains("North", lines[1]);
                Assert.Contains("12", lines[1]);
                Assert.Contains("South", lines[2]);

                using (var md5 = MD5.Create())
                {
                    // Md5 must be the hex MD5 of the part's bytes, compared without case, so
                    // upper- or lower-case hex both pass.
                    var expected = string.Concat(md5.ComputeHash(part.Bytes).Select(b => b.ToString("x2")));
                    Assert.Equal(expected, part.Md5, ignoreCase: true);
                }
            }
        }

        [Fact]
        public void Invalid_values_are_written_to_the_invalid_values_log_and_counted_as_a_warning()
        {
            using (var folder = new TempFolder())
            {
                var csv = folder.File("stock.csv");
                // Counting the header as row 1, row 3 is Ink,lots, whose Units value is not a
                // whole number.
                File.WriteAllText(csv, "Product,N0:Units\nPen,4\nInk,lots\nPad,9\n");
                var item = new FileDataItem(csv, true, null, false) { Name = "stock" };
                var logger = new WarningsLogger();
                var invalidLog = folder.File("logs", "InvalidValues_stock.txt");
                // The log path sits in a logs subfolder, created here before the run.
                Directory.CreateDirectory(Path.GetDirectoryName(invalidLog));

                // The helper's using block ends the provider before the log is read back.
                FilePartGenerationTestsHelper.Run(item, logger, invalidLog, out var generator);

                var logged = File.ReadAllLines(invalidLog);
                var line = Assert.Single(logged);
                // The line names the row, the column and its declared type. One bad value gives
                // one warning on the generator and a logger message.
                Assert.Contains("Row Number: 3", line);
                Assert.Contains("Units", line);
                Assert.Contains("Defined Data Type: N0", line);
                Assert.Equal(1, generator.WarningCount);
                Assert.Contains(logger.Warnings, w => w.Contains("contains invalid data"));
            }
        }

        [Fact]
        public void A_second_writer_for_the_same_log_appends_while_a_new_provider_starts_the_file_afresh()
        {
            using (var folder = new TempFolder())
            {
                var path = folder.File("InvalidValues_x.txt");
                // The old content stands for a log left by an earlier sync.
                File.WriteAllText(path, "from an earlier sync\n");
                using (var provider = new InvalidValuesLogFileStreamWriterProvider(null))
                {
                    // Both writers come from one provider: the first replaces the old content and
                    // the second writes after a, so only a and b remain.
                    using (var first = provider.NewStreamWriter(path)) first.WriteLine("a");
                    using (var second = provider.NewStreamWriter(path)) second.WriteLine("b");
                }
                Assert.Equal(new[] { "a", "b" }, File.ReadAllLines(path));
            }
        }
    }

    internal static class FilePartGenerationTestsHelper
    {
        /// <summary>
        /// Runs a generator with a provider tied to the logger and hands the generator back, so a
        /// test can read WarningCount after the provider is disposed.
        /// </summary>
        public static void Run(FileDataItem item, WarningsLogger logger, string invalidLog, out FileDataItemPartGenerator generator)
        {
            using (var provider = new InvalidValuesLogFileStreamWriterProvider(logger))
            {
                generator = new FileDataItemPartGenerator(item, logger, new NoOpParametersProvider(), invalidLog, provider, new EventBus());
                Parts.Generate(generator);
            }
        }
    }
}
