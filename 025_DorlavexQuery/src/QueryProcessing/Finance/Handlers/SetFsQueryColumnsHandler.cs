/*
 * Replaces a finance query's columns with one column per TOTAL column of its financial statement.
 * Each new column first gets a data point that holds either a defined period ID or a hard-coded
 * start and end, which may be offsets. ResolveMoments then passes each column to the defined
 * period retriever and overwrites that data point with fixed start and end dates for the current
 * period. After that the data point no longer refers to a defined period.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.Finance.Utilities;
using Dorlavex.QueryModels;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;
using System.Collections.Generic;
using System.Linq;
using Moment = Dorlavex.QueryModels.QueryXml.Moment;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    public class SetFsQueryColumnsCommand
    {
        /// <summary>
        /// Supplies the "now" against which the current period of each column is resolved.
        /// </summary>
        public Shared.DateTimeProvider.ICurrentDateTimeProvider CurrentDateTimeProvider { get; set; }

        public int DatabaseID { get; set; }

        public DatabaseMetadata DatabaseMetadata { get; set; }

        public IDefinedPeriodRetriever DefinedPeriodRetriever { get; set; }

        public QueryXml Query { get; set; }
    }

    public class SetFsQueryColumnsHandler : ICommandHandler<SetFsQueryColumnsCommand>
    {
        public void Handle(SetFsQueryColumnsCommand command)
        {
            // Only TOTAL columns are kept; every other financial column type is dropped. Each new
            // column starts visible.
            var columns = command.Query.View.FinancialStatement.Columns
                .Where(c => c.Type == QueryModels.FinancialStatement.FinancialColumnType.TOTAL)
                .Select(totalColumn =>
                   new Column
                   {
                       BudgetMappingName = totalColumn.BudgetMapping,
                       Description = totalColumn.Heading,
                       DataPointBase = GetDataPointForColumn(command, totalColumn),
                       Format = new FormatXml { Visible = true }
                   })
                .ToList();

            // Must run after the columns are built, because the retriever works from each column's
            // data point.
            ResolveMoments(command, columns);

            // The previous column list is replaced entirely, not merged.
            command.Query.Columns = columns;
        }

        private static DataPoint GetDataPointForColumn(
            SetFsQueryColumnsCommand command,
            QueryModels.FinancialStatement.FinancialColumn column)
        {
            var columnPeriod = column.Period;

            var dataPoint = new QueryXmlDataPointBuilder()
                .WithMeasure(column.Measure)
                .WithKind("Function")
                .WithStream(command.Query.View.Stream)
                .WithDefinedPeriodID(columnPeriod.DefinedPeriodID)
                .DataPoint;

            // New moments are created so that both the hard-coded branch and ResolveMoments can
            // write to them without null checks.
            dataPoint.MomentStart = new Moment();
            dataPoint.MomentEnd = new Moment();

            //NOTE We're currently doing what the previous implementation did by
            //having both a "HardCoded" period and a "Defined" period.
            if (columnPeriod.DefinedPeriodID == 0)
            {
                // Single throws unless exactly one period type matches the column's period type
                // ID.
                var periodType = command.DatabaseMetadata.PeriodTypes.Single(t => t.ID == columnPeriod.PeriodTypeID);
                dataPoint.PeriodType = periodType.Name;

                // start and end are set in order to plug in `Dorlavex_GetDefinedPeriodDateRange`
                if (columnPeriod.StartIsOffset)
                {
                    dataPoint.MomentStart.IsOffset = columnPeriod.StartIsOffset;
                    dataPoint.MomentStart.Offset = columnPeriod.StartOffset;
                    // Both offset ends use the column's own period type as their offset unit.
                    dataPoint.MomentStart.OffsetPeriodTypeID = columnPeriod.PeriodTypeID;
                    dataPoint.MomentStart.OffsetType = columnPeriod.StartOffsetType;
                }
                else
                {
                    dataPoint.MomentStart.Year = columnPeriod.StartYear;
                    dataPoint.MomentStart.Month = columnPeriod.StartMonth;
                    dataPoint.MomentStart.Day = columnPeriod.StartDay;
                }

                if (columnPeriod.EndIsOffset)
                {
                    dataPoint.MomentEnd.IsOffset = columnPeriod.EndIsOffset;
                    dataPoint.MomentEnd.Offset = columnPeriod.EndOffset;
                    dataPoint.MomentEnd.OffsetPeriodTypeID = columnPeriod.PeriodTypeID;
                    dataPoint.MomentEnd.OffsetType = columnPeriod.EndOffsetType;
                }
                else
                {
                    dataPoint.MomentEnd.Year = columnPeriod.EndYear;
                    dataPoint.MomentEnd.Month = columnPeriod.EndMonth;
                    dataPoint.MomentEnd.Day = columnPeriod.EndDay;
                }
            }

            return dataPoint;
        }

        /// <summary>
        /// Each column ends up with DefinedPeriodID 0, non-offset moments and the period type name
        /// of its defined period.
        /// </summary>
        private static void ResolveMoments(SetFsQueryColumnsCommand command, IEnumerable<Column> columns)
        {
            foreach (var col in columns)
            {
                var definedPeriod = command.DefinedPeriodRetriever.RetrieveForColumn(col, command.DatabaseID);

                var periodTypeName = definedPeriod.GetPeriodType(command.DatabaseMetadata).Name;
                // The start comes from the start of the current start moment and the end from the
                // end of the current end moment. For example, a current range of months 4 to 6
                // gives the first day of month 4 through the last day of month 6.
                var currentStart = definedPeriod.GetCurrentStartAsMetadataMoment(command.DatabaseMetadata, command.CurrentDateTimeProvider.DateTimeNow);
                var currentEnd = definedPeriod.GetCurrentEndAsMetadataMoment(command.DatabaseMetadata, command.CurrentDateTimeProvider.DateTimeNow);

                // Clearing the ID and the offset flags makes the data point describe a fixed date
                // range; offset values from the hard-coded branch remain but are no longer flagged
                // as offsets.
                col.DataPointBase.DefinedPeriodID = 0;
                col.DataPointBase.PeriodType = periodTypeName;
                col.DataPointBase.MomentStart.IsOffset = false;
                col.DataPointBase.MomentStart.Day = currentStart.Start.Day;
                col.DataPointBase.MomentStart.Month = currentStart.Start.Month;
                col.DataPointBase.MomentStart.Year = currentStart.Start.Year;
                col.DataPointBase.MomentEnd.IsOffset = false;
                col.DataPointBase.MomentEnd.Day = currentEnd.End.Day;
                col.DataPointBase.MomentEnd.Month = currentEnd.End.Month;
                col.DataPointBase.MomentEnd.Year = currentEnd.End.Year;
            }
        }
    }
}
