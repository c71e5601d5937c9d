/*
 * Routes a period request to the handler for its period type. The three built-in ids go to the
 * year, month and day handlers, and any id that IsCustomPeriodType accepts goes to the
 * custom-moment handler. Any other id throws.
 */
using System;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DeterminePeriodStartAndEndIDs : IQueryHandler<DeterminePeriodStartAndEndIDsQuery, PeriodStartAndEnd>
    {
        public PeriodStartAndEnd Handle(DeterminePeriodStartAndEndIDsQuery query)
        {
            return GetQueryHandlerForPeriod(query.QueryPeriod.PeriodTypeId).Handle(query);
        }

        private IQueryHandler<DeterminePeriodStartAndEndIDsQuery, PeriodStartAndEnd> GetQueryHandlerForPeriod(
            int periodType)
        {
            // Built-in ids are tested first, so the custom check runs only for other ids, and a
            // fresh handler is created on every call.
            switch (periodType)
            {
                case PeriodTypes.Year:
                    return new DetermineYearPeriodStartAndEndIDs();
                case PeriodTypes.Month:
                    return new DetermineMonthPeriodStartAndEndIDs();
                case PeriodTypes.Day:
                    return new DetermineDayPeriodStartAndEndIDs();
            }

            if (IsCustomPeriodType.CheckPeriodType(periodType))
            {
                return new DetermineCustomPeriodStartAndEndIDs();
            }

            throw new Exception("Unhandled period type");
        }
    }
}
