/*
 * Turns a financial-statement data request into grouped output columns. The handler resolves the
 * period type, the main stream and the measure format. It then builds arrays of current, previous,
 * prior-previous and budget periods, leaving the previous ones empty when their flags are off.
 * When hybrid streams are enabled and a current period starts after the main stream's max date,
 * the current periods are split into actual, forecast and at most one partial period. All period
 * arrays then go to exactly one column-group builder, chosen in the order matrix criteria, last
 * period, included periods, default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using static Dorlavex.QueryModels.QueryXml;
using Dorlavex.Query.Extensions;
using Dorlavex.Query.MeasureFormatting;
using Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration;
using Dorlavex.Query.Finance.Utilities;
using Shared.CQS;
using Column = Dorlavex.QueryModels.QueryXml.Column;
using Moment = Dorlavex.Database.Metadata.Moment;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers
{
    public class GetFsDataColumns : IQuery<IEnumerable<Column>>
    {
        /// <summary>
        /// This is checked only when MatrixCriteriaList is null, and it takes precedence over
        /// IncludePeriods.
        /// </summary>
        public bool IncludeLastPeriod { get; set; }

        public bool IncludePrevious { get; set; }

        public bool IncludePriorPrevious { get; set; }

        /// <summary>
        /// It is passed on only when the matrix builder is used.
        /// </summary>
        public bool HideTotal { get; set; }

        /// <summary>
        /// It must equal the name of a stream in DatabaseMetadata.Streams, because Handle looks it
        /// up with First, which throws otherwise.
        /// </summary>
        public string Stream { get; set; }

        public IDefinedPeriod DefinedPeriod { get; set; }

        public DatabaseMetadata DatabaseMetadata { get; set; }

        public DateTime UserNow { get; set; }

        public Period BudgetPeriod { get; set; }

        public string Measure { get; set; }

        public bool IncludePeriods { get; set; }

        /// <summary>
        /// Any non-null value, even an empty sequence, routes Handle to the matrix builder.
        /// </summary>
        public IEnumerable<Criteria> MatrixCriteriaList { get; set; }

        public IEnumerable<(string Name, string Link)> VarianceStreamMaps { get; set; }
    }

    public class GetFsDataColumnsHandler : IQueryHandler<GetFsDataColumns, IEnumerable<Column>>
    {
        /// <summary>
        /// The hybrid-streams flag is fixed per handler instance and decides whether current
        /// periods are split around the main stream's max date.
        /// </summary>
        public GetFsDataColumnsHandler(
            IMeasureFormattingProvider measureFormattingProvider,
            bool isHybridStreamsEnabled)
        {
            MeasureFormattingProvider = measureFormattingProvider;
            IsHybridStreamsEnabled = isHybridStreamsEnabled;
        }

        private IMeasureFormattingProvider MeasureFormattingProvider { get; }

        private bool IsHybridStreamsEnabled { get; }

        public IEnumerable<Column> Handle(GetFsDataColumns query)
        {
            // Only the period type's Name is used, and it is passed to every builder.
            var definedPeriodType = query.DefinedPeriod.GetPeriodType(query.DatabaseMetadata);
            var mainStream = query.DatabaseMetadata.Streams.First(stream => stream.Name == query.Stream);

            // The injected provider finds the format for the measure name, and every builder
            // receives it.
            var measureFormat = MeasureFormattingProvider.FindForUserDatabaseOrDefault(query.Measure);

            var currentPeriods = query.DefinedPeriod.CurrentMoments(query.DatabaseMetadata, query.UserNow).ToArray();
            // When a flag is off, the matching set is an empty array rather than null, so the
            // builders always get arrays.
            var previousPeriods = query.IncludePrevious
                ? query.DefinedPeriod.PreviousMoments(query.DatabaseMetadata, query.UserNow).ToArray() : Array.Empty<Moment>();
            var priorPreviousPeriods = query.IncludePriorPrevious
                ? query.DefinedPeriod.PriorPreviousMoments(query.DatabaseMetadata, query.UserNow).ToArray() : Array.Empty<Moment>();
            var budgetPeriods = FinanceUtilities.BudgetMoments(query.BudgetPeriod, query.DatabaseMetadata, query.DefinedPeriod, query.UserNow).ToArray();
            // This stays empty unless the hybrid split below runs.
            var forecastPeriods = System.Array.Empty<Moment>();

            Moment pastMoment = null;
            if (IsHybridStreamsEnabled)
            {
                bool isCurrentPeriodWhollyInFuture(Moment period)
                {
                    return period.Start.Date > mainStream.MaxDate;
                }

                bool isCurrentPeriodOverlaps(Moment period)
                {
                    return period.Start.Date <= mainStream.MaxDate && mainStream.MaxDate <= period.End.Date;
                }

                bool isCurrentPeriodInFutureBelongs(Moment period)
                {
                    return period.End.Date >= mainStream.MaxDate;
                }

                bool isCurrentPeriodInPastBelongs(Moment period)
                {
                    return period.End.Date < mainStream.MaxDate;
                }

                // Example with monthly periods January to June and a max date of 15 March: April
                // starts after it, so the split runs. March contains the date and becomes the
                // partial period. March to June end on or after it and become forecast. January
                // and February stay current. The overlapping period therefore appears in both the
                // forecast and the partial sets. If no period starts after the max date, nothing
                // is split, even when the last period contains it.
                if (currentPeriods.Any(isCurrentPeriodWhollyInFuture))
                {
                    // SingleOrDefault gives null when no period contains the max date and throws
                    // if more than one does.
                    pastMoment = currentPeriods.SingleOrDefault(isCurrentPeriodOverlaps);
                    forecastPeriods = currentPeriods.Where(isCurrentPeriodInFutureBelongs).ToArray();
                    currentPeriods = currentPeriods.Where(isCurrentPeriodInPastBelongs).ToArray();
                }
            }

            // This wraps the partial period, if there is one, as an array of zero or one element.
            var pastPeriods = pastMoment != null ? new[] { pastMoment } : Array.Empty<Dorlavex.Database.Metadata.Moment>();

            var columns = new List<Column>();
            // Only the matrix builder receives HideTotal, only the last-period builder receives
            // metadata, user time and the defined period, and only the included-periods builder
            // receives IsReversed.
            if (query.MatrixCriteriaList != null)
            {
                var groupColumns = new GetMatrixColumnGroupsHandler().Handle(new GetMatrixColumnGroupsQuery
                {
                    PeriodTypeName = definedPeriodType.Name,
                    MeasureFormat = measureFormat,
                    CurrentPeriods = currentPeriods,
                    PreviousPeriods = previousPeriods,
                    PriorPreviousPeriods = priorPreviousPeriods,
                    BudgetPeriods = budgetPeriods,
                    ForecastPeriods = forecastPeriods,
                    PartialPeriods = pastPeriods,
                    Measure = query.Measure,
                    Stream = query.Stream,
                    HideTotal = query.HideTotal,
                    IncludePrevious = query.IncludePrevious,
                    IncludePriorPrevious = query.IncludePriorPrevious,
                    VarianceStreamMaps = query.VarianceStreamMaps,
                    MatrixCriteriaList = query.MatrixCriteriaList,
                });

                columns.AddRange(groupColumns);
            }
            else if (query.IncludeLastPeriod)
            {
                var groupColumns = new GetLastPeriodColumnGroupsHandler().Handle(new GetLastPeriodColumnGroupsQuery
                {
                    PeriodTypeName = definedPeriodType.Name,
                    MeasureFormat = measureFormat,
                    CurrentPeriods = currentPeriods,
                    PreviousPeriods = previousPeriods,
                    PriorPreviousPeriods = priorPreviousPeriods,
                    BudgetPeriods = budgetPeriods,
                    ForecastPeriods = forecastPeriods,
                    PartialPeriods = pastPeriods,
                    Measure = query.Measure,
                    Stream = query.Stream,
                    IncludePrevious = query.IncludePrevious,
                    IncludePriorPrevious = query.IncludePriorPrevious,
                    VarianceStreamMaps = query.VarianceStreamMaps,
                    DatabaseMetadata = query.DatabaseMetadata,
                    UserNow = query.UserNow,
                    DefinedPeriod = query.DefinedPeriod,
                });

                columns.AddRange(groupColumns);
            }
            else if (query.IncludePeriods)
            {
                var groupColumns = new GetIncludePeriodsColumnGroupsHandler().Handle(new GetIncludePeriodsColumnGroupsQuery
                {
                    PeriodTypeName = definedPeriodType.Name,
                    MeasureFormat = measureFormat,
                    CurrentPeriods = currentPeriods,
                    PreviousPeriods = previousPeriods,
                    PriorPreviousPeriods = priorPreviousPeriods,
                    BudgetPeriods = budgetPeriods,
                    ForecastPeriods = forecastPeriods,
                    PartialPeriods = pastPeriods,
                    Measure = query.Measure,
                    Stream = query.Stream,
                    IncludePrevious = query.IncludePrevious,
                    IncludePriorPrevious = query.IncludePriorPrevious,
                    VarianceStreamMaps = query.VarianceStreamMaps,
                    IsReversed = query.DefinedPeriod.IsReversed,
                });

                columns.AddRange(groupColumns);
            }
            else
            {
                // Default use case for most columns
                var groupColumns = new BuildColumnsGroup().Handle(new BuildColumnsGroupQuery
                {
                    PeriodTypeName = definedPeriodType.Name,
                    MeasureFormat = measureFormat,
                    CurrentPeriods = currentPeriods,
                    PreviousPeriods = previousPeriods,
                    PriorPreviousPeriods = priorPreviousPeriods,
                    BudgetPeriods = budgetPeriods,
                    ForecastPeriods = forecastPeriods,
                    PartialPeriods = pastPeriods,
                    Group = null,
                    Criteria = null,
                    Measure = query.Measure,
                    Stream = query.Stream,
                    IncludePrevious = query.IncludePrevious,
                    IncludePriorPrevious = query.IncludePriorPrevious,
                    VarianceStreamMaps = query.VarianceStreamMaps,
                });

                columns.AddRange(groupColumns);
            }

            return columns;
        }
    }
}
