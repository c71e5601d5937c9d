/*
 * Resolves a year-typed query period into start and end points that cover whole calendar years.
 * The start moment is 1 January of the start year and the end moment is 31 December of the end
 * year. Ids count years from PeriodConstants.Epoch, and boundary dates come from
 * GetDateForPeriodPart with year offsets.
 */
using System;
using NodaTime;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DetermineYearPeriodStartAndEndIDs : IQueryHandler<DeterminePeriodStartAndEndIDsQuery, PeriodStartAndEnd>
    {
        public PeriodStartAndEnd Handle(DeterminePeriodStartAndEndIDsQuery query)
        {
            var periodStartDate = GetPeriodStartDate(query.QueryPeriod, query.CurrentDate);
            var periodEndDate = GetPeriodEndDate(query.QueryPeriod, query.CurrentDate);

            return new PeriodStartAndEnd
            {
                Start = new PeriodPoint
                {
                    Id = GetNumberOfYearsSinceEpoch(periodStartDate),
                    Moment = new LocalDate(periodStartDate.Year, 1, 1)
                },
                End = new PeriodPoint
                {
                    Id = GetNumberOfYearsSinceEpoch(periodEndDate),
                    Moment = new LocalDate(periodEndDate.Year, 12, 31)
                }
            };
        }

        private int GetNumberOfYearsSinceEpoch(LocalDate dateTime)
        {
            var epoch = PeriodConstants.Epoch;
            // With the 1 January epoch, 2003-07-04 is 2 whole years on, which gives id 2.
            var period = Period.Between(epoch, dateTime, PeriodUnits.Years);

            var years = period.Years;
            // If the counted years carry the epoch past the date, one is taken off, so the id
            // never counts a year the date has not reached.
            if (epoch.PlusYears(years) > dateTime)
            {
                years--;
            }

            return years;
        }

        private LocalDate GetPeriodEndDate(QueryPeriod queryPeriod, DateTime currentDate)
        {
            return GetDateForPeriodPart.GetDate(queryPeriod.End.IsOffset, queryPeriod.End.Offset, queryPeriod.End.Actual,
                currentDate, PeriodPartType.Year);
        }

        private LocalDate GetPeriodStartDate(QueryPeriod queryPeriod, DateTime currentDate)
        {
            return GetDateForPeriodPart.GetDate(queryPeriod.Start.IsOffset, queryPeriod.Start.Offset, queryPeriod.Start.Actual,
                currentDate, PeriodPartType.Year);
        }
    }
}
