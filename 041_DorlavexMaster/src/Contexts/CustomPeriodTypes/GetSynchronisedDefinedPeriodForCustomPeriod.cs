/*
 * Copies custom period boundaries onto a defined period. Each of its four period names is looked
 * up among the custom periods: current and previous starts take the match's StartAt, and both ends
 * take EndAt. A lookup that yields null leaves the existing actual value unchanged, and the same
 * instance is changed in place and returned.
 */
using Dorlavex.Master.Models;
using Shared.CQS;
using System;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.CustomPeriodTypes
{
    internal class SynchroniseDefinedPeriodForCustomPeriodQuery : IQuery<DefinedPeriod>
    {
        public IReadOnlyDictionary<string, CustomPeriod> CustomPeriods { get; set; }
        public DefinedPeriod PeriodToSync { get; set; }
    }

    internal class SynchroniseDefinedPeriodForCustomPeriod : IQueryHandler<SynchroniseDefinedPeriodForCustomPeriodQuery, DefinedPeriod>
    {
        public DefinedPeriod Handle(SynchroniseDefinedPeriodForCustomPeriodQuery query)
        {
            // A null period name, or one that is not in the map, gives null here through the ?.
            // operator, and the checks below skip it.
            DateTime? currentPeriodStart = GetMatchingPeriod(query.CustomPeriods, query.PeriodToSync.CurrentStartPeriodName)?.StartAt;
            DateTime? currentPeriodEnd = GetMatchingPeriod(query.CustomPeriods, query.PeriodToSync.CurrentEndPeriodName)?.EndAt;
            DateTime? previousPeriodStart = GetMatchingPeriod(query.CustomPeriods, query.PeriodToSync.PreviousStartPeriodName)?.StartAt;
            DateTime? previousPeriodEnd = GetMatchingPeriod(query.CustomPeriods, query.PeriodToSync.PreviousEndPeriodName)?.EndAt;

            // Synchronise the defined period with the actual database based on the setting values that were returned and matched
            if (currentPeriodStart != null)
            {
                query.PeriodToSync.CurrentStartActual = currentPeriodStart;
            }

            if (currentPeriodEnd != null)
            {
                query.PeriodToSync.CurrentEndActual = currentPeriodEnd;
            }
            
            if (previousPeriodStart != null)
            {
                query.PeriodToSync.PreviousStartActual = previousPeriodStart;
            }

            if (previousPeriodEnd != null)
            {
                query.PeriodToSync.PreviousEndActual = previousPeriodEnd;
            }

            // The returned object is the one that was passed in, already changed.
            return query.PeriodToSync;
        }

        /// <summary>
        /// Delegates to GetMatchingPeriodForDatabase and so takes on its null result for a null or
        /// unknown name.
        /// </summary>
        private static CustomPeriod GetMatchingPeriod(IReadOnlyDictionary<string, CustomPeriod> periods, string periodName)
        {
            return new GetMatchingPeriodForDatabase()
                .Handle(new GetMatchingPeriodForDatabaseQuery
                {
                    PeriodName = periodName,
                    Periods = periods
                });
        }
    }
}
