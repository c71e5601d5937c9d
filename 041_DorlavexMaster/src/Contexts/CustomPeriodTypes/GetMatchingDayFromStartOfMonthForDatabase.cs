/*
 * Looks up a custom period by name in the supplied map and returns it, or null when the name is
 * null or absent.
 */
using Dorlavex.Master.Models;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Master.Contexts.CustomPeriodTypes
{
    internal class GetMatchingPeriodForDatabaseQuery : IQuery<CustomPeriod>
    {
        internal string PeriodName { get; set; }
        internal IReadOnlyDictionary<string, CustomPeriod> Periods { get; set; }
    }

    internal class GetMatchingPeriodForDatabase : IQueryHandler<GetMatchingPeriodForDatabaseQuery, CustomPeriod>
    {
        public CustomPeriod Handle(GetMatchingPeriodForDatabaseQuery query)
        {
            // Return null when the period name hasn't been set
            if (query.PeriodName == null)
                return null;

            // TryGetValue leaves customPeriod null when the name is missing, so no separate
            // not-found branch is needed.
            query.Periods.TryGetValue(query.PeriodName, out CustomPeriod customPeriod);

            return customPeriod;
        }
    }
}
