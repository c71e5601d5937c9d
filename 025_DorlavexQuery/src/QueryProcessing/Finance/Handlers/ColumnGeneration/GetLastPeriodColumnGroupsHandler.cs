/*
 * Builds the column groups for a layout that shows only the last period. It picks one moment from
 * each period list, the last one or the first when the defined period is reversed, and turns them
 * into a single group. If the defined period covers more than one current moment, it appends a
 * second group built from the full lists.
 */
using Dorlavex.Database.Metadata;
using Moment = Dorlavex.Database.Metadata.Moment;
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Query.Extensions;
using static Dorlavex.QueryModels.QueryXml;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.Finance.Handlers.ColumnGeneration
{
    public class GetLastPeriodColumnGroupsHandler : IQueryHandler<GetLastPeriodColumnGroupsQuery, IReadOnlyCollection<Column>>
    {
        public IReadOnlyCollection<Column> Handle(GetLastPeriodColumnGroupsQuery query)
        {
            var toReturn = new List<Column>();

            var isReversed = query.DefinedPeriod.IsReversed;
            // When any forecast period exists, the current slot is left empty and the group is
            // built around the forecast moment instead.
            var current = query.ForecastPeriods.Any() ? null : GetLastPeriod(query.CurrentPeriods, isReversed);
            var previous = GetLastPeriod(query.PreviousPeriods, isReversed);
            var priorPrevious = GetLastPeriod(query.PriorPreviousPeriods, isReversed);
            var budget = GetLastPeriod(query.BudgetPeriods, isReversed);
            var forecast = GetLastPeriod(query.ForecastPeriods, isReversed);
            
            // The group value is the chosen current period's position in CurrentPeriods: 0 when
            // reversed, otherwise the last index, so three current periods give "2". With no
            // current periods and no reversal it becomes "-1".
            var i = isReversed ? 0 : query.CurrentPeriods.Count - 1;

            var handler = new BuildColumnsGroup();
            var columnsGroup = handler.Handle(new BuildColumnsGroupQuery
            {
                PeriodTypeName = query.PeriodTypeName,
                MeasureFormat = query.MeasureFormat,
                CurrentPeriods = current != null ? new[] { current } : new Moment[] { },
                PreviousPeriods = previous != null ? new[] { previous } : new Moment[] { },
                PriorPreviousPeriods = priorPrevious != null ? new[] { priorPrevious } : new Moment[] { },
                BudgetPeriods = budget != null ? new [] {budget} : new Moment[] {},
                ForecastPeriods = forecast != null ? new[] { forecast } : new Moment[] { },
                PartialPeriods = forecast != null ? new[] { forecast } : new Moment[] { },
                Group = $"{i}",
                Criteria = null,
                Measure = query.Measure,
                Stream = query.Stream,
                IncludePrevious = query.IncludePrevious,
                IncludePriorPrevious = query.IncludePriorPrevious,
                VarianceStreamMaps = query.VarianceStreamMaps,
            });

            toReturn.AddRange(columnsGroup);

            // The extra group depends on the current moments recomputed from the defined period,
            // metadata and user time, not on CurrentPeriods.Count.
            var currentCount = query.DefinedPeriod.CurrentMoments(query.DatabaseMetadata, query.UserNow).Count();
            if (currentCount > 1)
            {
                // Unlike the single group, this request passes the complete lists and a null
                // group.
                var totalColumnsGroup = new BuildColumnsGroup()
                    .Handle(new BuildColumnsGroupQuery
                    {
                        PeriodTypeName = query.PeriodTypeName,
                        MeasureFormat = query.MeasureFormat,
                        CurrentPeriods = query.CurrentPeriods,
                        PreviousPeriods = query.PreviousPeriods,
                        PriorPreviousPeriods = query.PriorPreviousPeriods,
                        BudgetPeriods = query.BudgetPeriods,
                        ForecastPeriods = query.ForecastPeriods,
                        PartialPeriods = query.PartialPeriods,
                        Group = null,
                        Criteria = null,
                        Measure = query.Measure,
                        Stream = query.Stream,
                        IncludePrevious = query.IncludePrevious,
                        IncludePriorPrevious = query.IncludePriorPrevious,
                        VarianceStreamMaps = query.VarianceStreamMaps,
                    });

                toReturn.AddRange(totalColumnsGroup);
            }

            return toReturn;
        }

        /// <summary>
        /// Returns null for an empty list so the caller can substitute an empty array; a null list
        /// would throw.
        /// </summary>
        private static Moment GetLastPeriod(IReadOnlyCollection<Moment> moments, bool isReversed)
        {
            if (!moments.Any())
            {
                return null;
            }

            return isReversed ? moments.First() : moments.Last();
        }
    }
}
