/*
 * Builds one column group per displayed period. Actual and forecast periods are joined into one
 * sequence, with forecast first when IsReversed. The previous, prior-previous and budget lists are
 * walked in step with that sequence, so the n-th item of each is paired by position with the n-th
 * combined period. Each period becomes its own BuildColumnsGroup request with one-element arrays
 * and a running index as its group, and the groups are appended in sequence order.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;
using Moment = Dorlavex.Database.Metadata.Moment;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration
{
    public class GetIncludePeriodsColumnGroupsHandler : IQueryHandler<GetIncludePeriodsColumnGroupsQuery, IReadOnlyCollection<Column>>
    {
        public IReadOnlyCollection<Column> Handle(GetIncludePeriodsColumnGroupsQuery query)
        {
            var toReturn = new List<Column>();

            // The flag marks forecast items so the loop can route the moment into the forecast
            // slot instead of the current slot.
            var actual = query.CurrentPeriods.Select(period => (period, false));
            var forecast = query.ForecastPeriods.Select(period => (period, true));

            var combined = query.IsReversed
                ? forecast.Concat(actual)
                : actual.Concat(forecast);

            // Each side list has its own enumerator, advanced once for every combined period,
            // actual or forecast. Once a shorter list runs out, MoveNext keeps returning false and
            // later periods get an empty array for that list.
            using (var previousEnumerator = query.PreviousPeriods.GetEnumerator())
            using (var priorPreviousEnumerator = query.PriorPreviousPeriods.GetEnumerator())
            using (var budgetEnumerator = query.BudgetPeriods.GetEnumerator())
            {
                // The group index counts combined periods. With actual P1, P2 and forecast F1 the
                // groups are "0", "1", "2"; with IsReversed, F1 gets "0" and P1, P2 get "1" and
                // "2".
                var i = 0;

                // SingleOrDefault gives null when there are no partial periods and throws when
                // there are two or more.
                var lastPartialMoment = query.PartialPeriods.SingleOrDefault();

                foreach (var (current, isForecast) in combined)
                {
                    var hasPrevious = previousEnumerator.MoveNext();
                    var hasPriorPrevious = priorPreviousEnumerator.MoveNext();
                    var hasBudget = budgetEnumerator.MoveNext();

                    if (isForecast)
                    {
                        // A forecast period goes in the forecast slot, with the partial period
                        // attached only when it equals this period.
                        var columnGroup = GetColumnGroupForPeriod(
                            null,
                            current.Equals(lastPartialMoment) ? lastPartialMoment : null,
                            hasPrevious ? previousEnumerator.Current : null,
                            hasPriorPrevious ? priorPreviousEnumerator.Current : null,
                            hasBudget ? budgetEnumerator.Current : null,
                            current,
                            i++,
                            query.PeriodTypeName,
                            query.MeasureFormat,
                            query.Measure,
                            query.Stream,
                            query.IncludePrevious,
                            query.IncludePriorPrevious,
                            query.VarianceStreamMaps);

                        toReturn.AddRange(columnGroup);
                    }
                    else
                    {
                        // An actual period goes in the current slot with no forecast or partial
                        // period.
                        var columnGroup = GetColumnGroupForPeriod(
                            current,
                            null,
                            hasPrevious ? previousEnumerator.Current : null,
                            hasPriorPrevious ? priorPreviousEnumerator.Current : null,
                            hasBudget ? budgetEnumerator.Current : null,
                            null,
                            i++,
                            query.PeriodTypeName,
                            query.MeasureFormat,
                            query.Measure,
                            query.Stream,
                            query.IncludePrevious,
                            query.IncludePriorPrevious,
                            query.VarianceStreamMaps);

                        toReturn.AddRange(columnGroup);
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Wraps each non-null moment in a one-element array, or uses an empty array for null, and
        /// delegates to a new BuildColumnsGroup. Criteria is always null here.
        /// </summary>
        private static IEnumerable<Column> GetColumnGroupForPeriod(
            Moment current,
            Moment partial,
            Moment previous,
            Moment priorPrevious,
            Moment budget,
            Moment forecast,
            int periodIndex,
            string periodTypeName,
            string measureFormat,
            string measureName,
            string streamName,
            bool includePrevious,
            bool includePriorPrevious,
            IEnumerable<(string, string)> varianceStreamMaps)
        {
            var handler = new BuildColumnsGroup();
            var query = new BuildColumnsGroupQuery
            {
                PeriodTypeName = periodTypeName,
                MeasureFormat = measureFormat,
                CurrentPeriods = current != null ? new[] { current } : new Moment[] { },
                PreviousPeriods = previous != null ? new[] { previous } : new Moment[] { },
                PriorPreviousPeriods = priorPrevious != null ? new[] { priorPrevious } : new Moment[] { },
                BudgetPeriods = budget != null ? new[] { budget } : new Moment[] { }, 
                ForecastPeriods = forecast != null ? new[] { forecast } : new Moment[] { },
                PartialPeriods = partial != null ? new[] { partial } : new Moment[] {},
                Group = $"{periodIndex}",
                Criteria = null,
                Measure = measureName,
                Stream = streamName,
                IncludePrevious = includePrevious,
                IncludePriorPrevious = includePriorPrevious,
                VarianceStreamMaps = varianceStreamMaps,
            };

            return handler.Handle(query);
        }
    }
}
