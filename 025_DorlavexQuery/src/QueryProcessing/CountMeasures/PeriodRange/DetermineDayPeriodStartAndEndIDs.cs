/*
 * Resolves a day-typed query period into start and end points. Their ids are day counts from
 * PeriodConstants.Epoch, and their moments are the resolved dates themselves. Each boundary is
 * either a fixed date or the current date shifted by a number of days, via GetDateForPeriodPart.
 */
using System;
using NodaTime;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DetermineDayPeriodStartAndEndIDs : IQueryHandler<DeterminePeriodStartAndEndIDsQuery, PeriodStartAndEnd>
    {
        public PeriodStartAndEnd Handle(DeterminePeriodStartAndEndIDsQuery query)
        {
            // Start and end resolve independently, so nothing here keeps the start on or before
            // the end.
            var periodStartDate = GetPeriodStartDate(query.QueryPeriod, query.CurrentDate);
            var periodEndDate = GetPeriodEndDate(query.QueryPeriod, query.CurrentDate);

            return new PeriodStartAndEnd
            {
                Start = new PeriodPoint
                {
                    Id = GetNumberOfDaysSinceEpoch(periodStartDate),
                    Moment = periodStartDate
                },
                End = new PeriodPoint
                {
                    Id = GetNumberOfDaysSinceEpoch(periodEndDate),
                    Moment = periodEndDate
                }
            };
        }

        /// <summary>
        /// With the 2001-01-01 epoch, 2001-01-31 gives 30 and 2000-12-31 gives -1.
        /// </summary>
        private int GetNumberOfDaysSinceEpoch(LocalDate dateTime)
        {
            var epoch = PeriodConstants.Epoch;
            var period = Period.Between(epoch, dateTime, PeriodUnits.Days);

            return period.Days;
        }

        private LocalDate GetPeriodEndDate(QueryPeriod queryPeriod, DateTime currentDate)
        {
            return GetDateForPeriodPart.GetDate(queryPeriod.End.IsOffset, queryPeriod.End.Offset, queryPeriod.End.Actual,
                currentDate, PeriodPartType.Day);
        }

        private LocalDate GetPeriodStartDate(QueryPeriod queryPeriod, DateTime currentDate)
        {
            return GetDateForPeriodPart.GetDate(queryPeriod.Start.IsOffset, queryPeriod.Start.Offset, queryPeriod.Start.Actual,
                currentDate, PeriodPartType.Day);
        }
    }
}
