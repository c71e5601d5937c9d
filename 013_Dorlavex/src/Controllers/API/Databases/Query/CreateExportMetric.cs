/*
 * Records one export as a metric and a log line. A caller starts with StartMetricRecording, chains
 * the With methods to fill in the database, stopwatch, result size and file size as they become
 * known, then ends with SendSuccess or SendFailure. Send adds to the export counter and duration
 * histogram, tagged by type and status, and logs every collected value. Status stays null until
 * the first send and then blocks any later one.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.Metrics;
using NLog;
using Dorlavex.Query;
using Shared.StopwatchReaders;

namespace Dorlavex.Controllers.API.Databases.Query
{
    /// <summary>
    /// Collects what one export did (file type, database, size of the result and of the file, time
    /// taken) and records it once, as a success or a failure: on the application's meter and in the log.
    /// </summary>
    public class CreateExportMetric
    {
        private static readonly Logger s_logger = LogManager.GetCurrentClassLogger();

        private static readonly Counter<long> ExportCounter = Shared.Logging.Instrumentation.Metrics.Meter.CreateCounter<long>("exports", "{export}", "Exports by file type and outcome.");
        private static readonly Histogram<double> ExportDuration = Shared.Logging.Instrumentation.Metrics.Meter.CreateHistogram<double>("export.duration", "s", "How long exports take.");

        public const string StatusSuccess = "success";
        public const string StatusFailure = "failure";

        private CreateExportMetric(string exportType)
        {
            ExportType = exportType;
        }

        public string ExportType { get; }
        public string DatabaseName { get; private set; }
        public IStopwatch Stopwatch { get; private set; }
        public int? RowCount { get; private set; }
        public int? ColumnCount { get; private set; }
        public long? FileSize { get; private set; }
        public string Status { get; private set; }

        /// <summary>
        /// The constructor is private, so this is the only way to begin a recording; every other
        /// value starts null.
        /// </summary>
        public static CreateExportMetric StartMetricRecording(string exportType)
        {
            return new CreateExportMetric(exportType);
        }

        public CreateExportMetric WithDatabaseName(string databaseName)
        {
            DatabaseName = databaseName;
            return this;
        }

        public CreateExportMetric WithStopwatch(IStopwatch stopwatch)
        {
            Stopwatch = stopwatch;
            return this;
        }

        public CreateExportMetric WithQueryResult(QueryResult queryResult)
        {
            // A null result or a null Main leaves both counts null; WithQueryResult and
            // WithDataTable write the same fields, so whichever is called last wins.
            RowCount = queryResult?.Main?.Rows.Count;
            ColumnCount = queryResult?.Main?.Columns.Count;
            return this;
        }

        public CreateExportMetric WithDataTable(DataTable dataTable)
        {
            RowCount = dataTable?.Rows.Count;
            ColumnCount = dataTable?.Columns.Count;
            return this;
        }

        public CreateExportMetric WithFile(byte[] file)
        {
            // A null file leaves FileSize null, and the log then shows no size.
            FileSize = file?.LongLength;
            return this;
        }

        public void SendSuccess(AppContext appContext)
        {
            Send(appContext, StatusSuccess);
        }

        public void SendFailure(AppContext appContext)
        {
            Send(appContext, StatusFailure);
        }

        /// <summary>
        /// A metric is recorded once: a second send (a failure after a success) is ignored.
        /// </summary>
        private void Send(AppContext appContext, string status)
        {
            if (Status != null)
                return;
            Status = status;

            // Only type and status become metric tags; the database, subdomain and sizes go to the
            // log alone.
            var tags = new[]
            {
                new KeyValuePair<string, object>("export.type", ExportType),
                new KeyValuePair<string, object>("export.status", status),
            };
            ExportCounter.Add(1, tags);
            // The counter counts every send, but a duration is only recorded when a stopwatch was
            // given; without one, the log's elapsed time is null.
            if (Stopwatch != null)
                ExportDuration.Record(Stopwatch.Elapsed.TotalSeconds, tags);

            // A null appContext logs the subdomain as null rather than failing.
            s_logger.Info("Export {exportType} {status} for {subdomain}, database {databaseName}: {rowCount} rows, {columnCount} columns, {fileSize} bytes in {elapsed}",
                ExportType, status, appContext?.Subdomain, DatabaseName, RowCount, ColumnCount, FileSize, Stopwatch?.Elapsed);
        }
    }
}
