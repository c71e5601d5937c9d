using CSharpFunctionalExtensions;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers.DatabaseBuild.DataItem;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Dorlavex.Sync.Server.ItemData;
using Shared;
using Shared.Extensions;
using Shared.Sql.Connection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using static Shared.Constants;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Validation
{
    /// <summary>
    /// Runs the conversion and date-range checks for one data item, logging each bad row through a
    /// WarningLogger and summarising warnings in the build log.
    /// </summary>
    internal class DataItemErrorReporter : IDataItemErrorReporter
    {
        public DataItemErrorReporter(
            IWrappedSqlConnection syncSqlConnection, 
            IWrappedSqlConnection buildSqlConnection, 
            IItemContext syncItemContext, 
            IBuildLogger logs, 
            TimeSpan timeout,
            IDataItemViewManager viewManager)
        {
            SyncSqlConnection = syncSqlConnection;
            BuildSqlConnection = buildSqlConnection;
            Logger = logs;
            Timeout = timeout;
            SyncItemContext = syncItemContext;
            ViewManager = viewManager;
        }

        private IWrappedSqlConnection BuildSqlConnection { get; }
        private IBuildLogger Logger { get; }
        private IItemContext SyncItemContext { get; }
        private IWrappedSqlConnection SyncSqlConnection { get; }
        private TimeSpan Timeout { get; }
        private IDataItemViewManager ViewManager { get; }

        /// <summary>
        /// Check for bad data in converted fields defined by the conversion specifications of the given data item. Any bad data will be added to the exclusion list that is then applied in the fact sync stage.
        /// </summary>
        /// <returns>Boolean value to represent if the checks have warnings.</returns>
        public bool ReportAndExclude(DataItems dataItem)
        {
            string sourceFullyQualified = ViewManager.GetFullyQualifiedFromSource(dataItem);

            Logger.Log(new LogEntry(BuildLogTypes.INFO, DataItemConstants.Stages.DataItem.ToLogContext(), $"'{dataItem.name}' data item is being converted."));

            var stopWatch = Stopwatch.StartNew();
            bool hasWarnings = false;

            //Get the source query to convert
            ISyncItemDataSource source = SyncItemContext.GetDataSource(new SyncItemKey(dataItem.id, dataItem.asBudgetItem, dataItem.budgetSplitType, dataItem.workingDayCalendarID));

            //Get the columns to select for converted fields (rawData) and the 'SyncRowNumber' for rejection filtering
            string conversionColumns = string.Join(",", dataItem.ConversionModels.Select(x => x.Specs.TargetAlias));
            // Transformed columns are left out here because this query runs against the raw source
            // target rather than the converted view.
            string filteringColumns = string.Join(",", dataItem.ConversionModels.Where(x => !x.Specs.SourceIsTransformedColumn).Select(x => x.Select));

            WarningLogger logger = new WarningLogger(BuildSqlConnection);

            //Process and capture string results from tests
            List<string> warnings = new List<string>();

            //No need to test fields with no data in them, only test fields with converted data.
            foreach (Conversion model in dataItem.ConversionModels.Where(x => x.IsConverted))
            {
                // Fetching exactly WarningRowThreshold rows lets the caller tell "at the threshold
                // or more" apart from a complete result; a null filter interpolates as nothing, so
                // the query has no Where clause.
                string sql = $"select top {DataItemConstants.WarningRowThreshold} {conversionColumns} from {sourceFullyQualified} as a {(model.Filter != null ? $"Where {model.Filter}" : null)} ";
                DataTable testResults = SyncSqlConnection.DataTable(sql, Timeout);

                warnings.AddRange(ProcessResults(dataItem, logger, model, testResults, "Warning"));
            }

            //Get date type columns ready to calculate rejections.
            Conversion dateModel = dataItem.ConversionModels.SingleOrDefault(x => x.Type == Conversion.ConversionType.Date);
            // SingleOrDefault throws if more than one date conversion is defined, so an item may
            // carry at most one.
            if (dateModel != null)
            {
                // With no out-of-range filter the query has no Where clause and every row, up to
                // the threshold, is reported as rejected.
                string filter = dataItem.OutOfRangeDateFieldFilter.Map(dateFilter => $"Where {dateFilter.ReportPredicate}").GetValueOrDefault(string.Empty);
                // Uses the source query target with alias [item], so the date predicate must be
                // written against that alias.
                string rejectedSql = $"select top {DataItemConstants.WarningRowThreshold} {filteringColumns} from {source.QueryTarget} as [item] {filter} ";

                //A table of whether the data is actually rejected.
                DataTable rejectedResults = SyncSqlConnection.DataTable(rejectedSql, Timeout);

                warnings.AddRange(ProcessResults(dataItem, logger, dateModel, rejectedResults, "Rejected"));
            }

            //Log results
            if (warnings.Count > 0)
            {
                string warningLog = string.Join(Environment.NewLine, warnings);
                Logger.Log(new LogEntry(BuildLogTypes.WARNING, DataItemConstants.Stages.DataItem.ToLogContext(), $"{stopWatch.Elapsed.ToHHMMSS()} taken to convert data item '{dataItem.name}' with warnings.{Environment.NewLine}{warningLog}"));
                // The return value only reflects whether any title or row text was produced, not
                // whether rows were logged to the exclusion table.
                hasWarnings = true;
            }
            else
            {
                Logger.Log(new LogEntry(BuildLogTypes.INFO, DataItemConstants.Stages.DataItem.ToLogContext(), $"{stopWatch.Elapsed.ToHHMMSS()} taken to convert data item '{dataItem.name}'."));
            }

            return hasWarnings;
        }
        /// <summary>
        /// Returns null for any action other than "Rejected" or "Warning", which then appears as an
        /// empty title suffix.
        /// </summary>
        private static string LogActionExpanded(string action, string columnName, string targetType)
        {
            string logActionExpanded = null;

            switch (action)
            {
                case "Rejected":
                    logActionExpanded = $"Date column '{columnName}' must be valid, not null and between 2001-01-01 and 2090-09-18.";
                    break;
                case "Warning":
                    logActionExpanded = $"The following rows loaded but the value for '{columnName}' failed to convert to {targetType}.";
                    break;
                default:
                    break;
            }

            return logActionExpanded;
        }

        private static List<string> ProcessResults(DataItems dataItem, WarningLogger logger, Conversion model, DataTable results, string logAction)
        {
            List<string> warnings = new List<string>();

            // The title is added only when at least one row came back, so empty results contribute
            // nothing to the warnings.
            if (results.Rows.Count > 0) //Add title
            {
                warnings.Add(Environment.NewLine + logAction + " - " + LogActionExpanded(logAction, model.Specs.TargetAlias.SQL, model.Specs.TargetDataType));
            }

            // Reaching the threshold means there may be more rows, so a summary line replaces the
            // column headers and individual rows.
            if (results.Rows.Count >= DataItemConstants.WarningRowThreshold) //Add message top 100.
            {
                warnings.Add($"There are more than 100 invalid values for this column.");
            }
            else if (results.Rows.Count > 0) // add headers
            {
                warnings.Add(string.Join(",", results.Columns.Cast<DataColumn>().Where(x => x.ColumnName != "SyncRowNumber").Select(x => "[" + x.ColumnName + "]")));
            }

            //Add and log rows
            foreach (DataRow row in results.Rows)
            {
                int rowNumber = 0;
                int syncRowNumberIndex = -1;

                // SyncRowNumber exists only in the rejection query; without it the row number
                // stays 0 and no column is dropped, because index -1 never matches.
                if (results.Columns.Contains("SyncRowNumber"))
                {
                    syncRowNumberIndex = results.Columns["SyncRowNumber"].Ordinal;
                    // The unboxing cast requires the column to hold an int exactly; any other
                    // numeric type throws InvalidCastException.
                    rowNumber = (int)row.ItemArray[syncRowNumberIndex];
                }
                object[] rows = row.ItemArray.Where((source, index) => index != syncRowNumberIndex).ToArray();

                // Every returned row is logged for exclusion, including when the threshold is
                // reached and the rows are left out of the text.
                logger.Log(dataItem.name, model.Specs.TargetAlias.SQL, string.Join(",", rows), logAction, model.Specs.TargetDataType, rowNumber);

                //Only add rows that aren't the hundredth row, because the hundredth row is the max count we return but not the actual max count. we use the hundreth row in the sql to determine if more data remains.
                if (results.Rows.Count < DataItemConstants.WarningRowThreshold)
                {
                    warnings.Add($"Row {rowNumber}: {string.Join(", ", rows)}");
                }
            }
            return warnings;
        }
    }
}
