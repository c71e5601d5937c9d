/*
 * A delimited text file used as a tabular sync source. Its path goes through parameter
 * substitution unless it came from a directory scan. Reads pass that path through steps that may
 * each open the file: the encoding comes from PreferredEncoding or byte-order-mark detection, the
 * delimiter comes from the explicit setting or from the extension and first line, and CsvHelper
 * then parses up to the requested number of rows. The header row and default column types come
 * from the first parsed row, and validation requires an existing, non-empty file.
 */
using System.Xml;

namespace Dorlavex.Sync.Client
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml.Serialization;
    using CrossRuntime;
    using CsvHelper;
    using CsvHelper.Configuration;
    using Shared.Extensions;
    using Dorlavex.Constants.Sync;
    using Dorlavex.Sync.Client.DataItems;
    using Dorlavex.Sync.Client.ParametersProvider;
    using Shared.Logging.Logger;

    public class FileDataItem : TabularDataItem, ICanBeSnapshot, ICanBeIncremental, IDelimitedDataFile, IHasHasHeaderRow, IHasIsFromDirectory
    {
        public FileDataItem() {
            SkipValidation = false;
        }

        public FileDataItem(string path, bool hasParent) : this()
        {
            Path = path;
            HasParent = hasParent;
        }

        public FileDataItem(string path, bool autodetectDelimiter, string delimeter, bool hasParent): this(path, hasParent)
        {
            AutodetectDelimiter = autodetectDelimiter;
            // A blank delimeter argument keeps Delimiter null, which GetDelimiter returns
            // unchanged when autodetection is off.
            if (!string.IsNullOrWhiteSpace(delimeter))
            {
                Delimiter = delimeter;
            }
        }

        public bool AutodetectDelimiter { get; set; } = true;

        public string Delimiter { get; set; }
        public bool HasParent { get; set; }
        public bool IgnoreQuotes { get; set; }

        public string IncrementalDataColumnName
        {
            get => null; //this property is no longer used, we only want to know about it if we are trying to import a legacy sync
            set
            {
                // The setter is ignored once the list has entries; null clears the process type;
                // otherwise a value such as Date sets ByDate and adds Date to the list.
                if (IncrementalDataColumnNames?.Count > 0) return;
                if (value == null)
                {
                    IncrementalProcessType = null;
                    return;
                }
                IncrementalProcessType = "ByDate";
                IncrementalDataColumnNames.AddUnique(value);
            }
        }

        public List<string> IncrementalDataColumnNames { get; set; } = new List<string>();

        public string IncrementalProcessType { get; set; }

        public bool IsDesignerUpload { get; set; }

        public bool IsFromDirectory { get; set; }

        public string Path { get; set; }

        [XmlIgnore]
        public Encoding PreferredEncoding { get; set; }

        /// <summary>
        /// XML form of PreferredEncoding: a null encoding reads as an empty string, a blank value
        /// clears it, and Encoding.GetEncoding throws for an unknown name.
        /// </summary>
        public string PreferredEncodingWebName
        {
            get => PreferredEncoding?.WebName ?? string.Empty;
            set => PreferredEncoding = string.IsNullOrWhiteSpace(value) ? null : Encoding.GetEncoding(value);
        }

        public bool SkipValidation { get; set; }

        public string SnapshotPeriod { get; set; }

        [XmlIgnore]
        public TimeSpan? SnapshotDayEnd { get; set; }

        /// <summary>
        /// The TimeSpan is written as an XML duration, e.g. 23:30 becomes PT23H30M; empty or
        /// missing input means no day end.
        /// </summary>
        [XmlElement(nameof(SnapshotDayEnd), DataType = "duration")]
        public string SnapshotDayEndString
        {
            get => SnapshotDayEnd.HasValue ? XmlConvert.ToString(SnapshotDayEnd.Value) : null;
            set => SnapshotDayEnd = !string.IsNullOrEmpty(value) ? XmlConvert.ToTimeSpan(value) : (TimeSpan?) null;
        }

        public int? SnapshotRetentionDays { get; set; }

        /// <summary>
        /// The element is left out while no retention is set.
        /// </summary>
        public bool ShouldSerializeSnapshotRetentionDays() => SnapshotRetentionDays.HasValue;

        public override string Title => Path;

        /// <summary>
        /// A NullLogger suppresses the debug output of delimiter detection, which may still read
        /// the file.
        /// </summary>
        public override ClientMetadataDto GetClientMetadata(IParametersProvider parametersProvider) => new ClientMetadataDto {
            Type = "SyncClient_File",
            Delimiter = GetDelimiter(new NullLogger(), parametersProvider),
            FileExtension = System.IO.Path.GetExtension(GetPathUsingParameters(parametersProvider)),
            IsDesignerUpload = IsDesignerUpload,
            IsFromDirectory = IsFromDirectory,
        };

        /// <summary>
        /// One U per header column, e.g. three headers give U,U,U; no readable header gives an
        /// empty list.
        /// </summary>
        public override List<string> GetColumnDefaultTypes(ILogger logger, IParametersProvider parametersProvider) => Enumerable.Repeat("U", GetHeaderRow(logger, parametersProvider)?.Count ?? 0).ToList();
        
        public string GetDelimiter(ILogger logger, IParametersProvider parametersProvider)
        {
            // With autodetection off, the stored Delimiter is returned as it is, possibly null.
            if (!AutodetectDelimiter) return Delimiter;

            var messageString = Name == null ? "Getting delimeter for item." : $"Getting delimiter for item '{GetOutputName(parametersProvider)}'.";
            logger.Debug(messageString);
            var path = GetPathUsingParameters(parametersProvider);

            try
            {
                var extension = System.IO.Path.GetExtension(path).ToLower();
                // Known extensions decide without opening the file; for any other extension the
                // first line is inspected.
                switch (extension)
                {
                    case ".csv": return ",";
                    case ".psv": return "|";
                    case ".tsv": return "\t";
                    default:
                        string firstLine;
                        // This read uses StreamReader's default encoding detection, not
                        // GetFileEncoding.
                        using (var streamReader = new StreamReader(path))
                        {
                            firstLine = streamReader.ReadLine();
                        }

                        // An empty file yields null, which makes GetFirstRows return null.
                        if (firstLine == null) return null;
                        // The candidates are pipe, comma and tab: none present means tab, one
                        // present means that one. Example: a|b,c|d has two pipes and one comma, so
                        // pipe wins by count.
                        var usedDelimiters = new List<string>(new[] { "|", ",", "\t" }).Where(firstLine.Contains);
                        if (!usedDelimiters.Any()) return "\t";
                        if (usedDelimiters.Count() == 1) return usedDelimiters.First();
                        if (usedDelimiters.Count() > 1) return GetDelimiterHighestOccurance(firstLine, usedDelimiters, logger, parametersProvider);
                        return null;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error determining delimiter for file {path}.", ex);
            }
        }

        public Encoding GetFileEncoding(IParametersProvider parametersProvider, ILogger logger) => PreferredEncoding ?? InferEncodingFromFile(parametersProvider, logger);

        public override List<List<string>> GetFirstRows(int numRows, ILogger logger, IParametersProvider parametersProvider)
        {
            var messageString = Name == null ? "Getting first rows for item." : $"Getting first rows for item '{GetOutputName(parametersProvider)}'.";
            logger.Debug(messageString);
            
            try
            {
                // The encoding and delimiter lookups may each reopen the file before this reader
                // starts.
                using (var streamReader = new StreamReader(GetPathUsingParameters(parametersProvider), GetFileEncoding(parametersProvider, logger)))
                {
                    var configuration = new Configuration();
                    var delimiter = GetDelimiter(logger, parametersProvider);
                    var rows = new List<List<string>>();
                    // Returns null, not an empty list, when no delimiter can be found.
                    if (delimiter == null) return null;
                    configuration.Delimiter = delimiter;
                    // A null BadDataFound callback lets malformed fields through instead of
                    // throwing.
                    configuration.BadDataFound = null;
                    
                    using (var csv = new CsvParser(streamReader, configuration))
                    {
                        // Stops at numRows, at end of file where Read returns null, or at an empty
                        // record.
                        while (rows.Count < numRows)
                        {
                            var fields = csv.Read();
                            if (fields == null || fields.Length == 0)
                            {
                                break;
                            }
                            rows.Add(new List<string>(fields));
                        }
                    }
                    
                    return rows;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Error reading first row for file {GetPathUsingParameters(parametersProvider)}.", ex);
            }
        }

        public override List<string> GetHeaderRow(ILogger logger, IParametersProvider parametersProvider)
        {
            var firstRows = GetFirstRows(1, logger, parametersProvider);
            // Null when the rows are null or empty.
            return firstRows?.FirstOrDefault();
        }

        public override string GetOutputName(IParametersProvider parametersProvider)
        {
            // Name must be non-null here, which is why the logging callers test Name first. Text
            // from the first colon on is dropped, e.g. Sales:2020 gives Sales.
            var name = Name.Contains(":") ? Name.Substring(0, Name.IndexOf(":", StringComparison.InvariantCultureIgnoreCase)) : Name;
            // An item with a parent takes its name from the file name instead, without the
            // branding prefix or invalid file name characters.
            if (HasParent)
            {
                name = GetDefaultBaseObjectName(parametersProvider).WithoutInvalidFileNameChars();
            }
            // Single quotes are removed after the parameters are applied.
            return ApplyParameters(parametersProvider, name).Replace("'", "");
        }

        /// <summary>
        /// Paths from a directory scan are already absolute paths under the resolved directory, so
        /// they are used unchanged.
        /// </summary>
        public string GetPathUsingParameters(IParametersProvider parametersProvider) => IsFromDirectory ? Path : parametersProvider.ApplyParameters(Path, false);
        public bool ShouldSerializeIncrementalDataColumnName() => IncrementalProcessType == "ByDate" && IncrementalDataColumnNames?.Count == 1;

        public override (bool isValid, string errorMessage) Validate(IParametersProvider parametersProvider)
        {
            var filePath = GetPathUsingParameters(parametersProvider);
            if (!File.Exists(filePath))
            {
                return (false, $"File '{filePath}' not found.");
            }

            var fileInfo = new FileInfo(filePath);
            // A zero-byte file fails, so directory scans skip or drop it.
            if (fileInfo.Length == 0)
            {
                return (false, $"File '{filePath}' is empty.");
            }

            return (true, null);
        }

        private Encoding InferEncodingFromFile(IParametersProvider parametersProvider, ILogger logger)
        {
            // Encoding.Default is the fallback when the file has no byte-order mark.
            Encoding encoding = Encoding.Default;
            var messageString = Name == null ? "Inferring encoding from file for item." : $"Inferring encoding from file for item '{GetOutputName(parametersProvider)}'.";
            logger.Debug(messageString);

            try
            {
                using (var streamReader = new StreamReader(GetPathUsingParameters(parametersProvider), encoding, true))
                {
                    // One Read is needed because CurrentEncoding shows the detected byte-order
                    // mark only after the first read.
                    streamReader.Read();
                    return streamReader.CurrentEncoding;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error reading file encoding.", ex);
            }
        }

        private string GetDefaultBaseObjectName(IParametersProvider parametersProvider)
        {
            var name = System.IO.Path.GetFileNameWithoutExtension(GetPathUsingParameters(parametersProvider));

            // The prefix is matched ignoring case and removed by its length.
            return name.ToLower().StartsWith(Branding.DataItemFileOrTablePrefix, StringComparison.InvariantCultureIgnoreCase)
                ? name.Substring(Branding.DataItemFileOrTablePrefix.Length)
                : name;
        }

        private string GetDelimiterHighestOccurance(string firstLine, IEnumerable<string> usedDelimiters, ILogger logger, IParametersProvider parametersProvider)
        {
            var delimiterOccurences = new Dictionary<string, int>();
            foreach (var usedDelimiter in usedDelimiters)
            {
                // Regex.Escape is required because the pipe is the regex alternation operator.
                delimiterOccurences.Add(usedDelimiter, Regex.Matches(firstLine, Regex.Escape(usedDelimiter)).Count);
            }
            // On a tie, the first entry enumerated at the maximum count wins.
            var mostOccuringDelimiter = delimiterOccurences.FirstOrDefault(d => d.Value == delimiterOccurences.Values.Max()).Key;
            // Tab is logged as TAB so the message stays readable.
            logger.Warn(GetPathUsingParameters(parametersProvider) + " has multiple delimiters in the first row. Delimiter has been set to '" + (mostOccuringDelimiter == "\t" ? "TAB" : mostOccuringDelimiter) + "' based on count.");
            return mostOccuringDelimiter;
        }
    }
}
