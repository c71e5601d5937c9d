/*
 * Resolves a month-typed query period into start and end points that cover whole months. Ids count
 * calendar months from PeriodConstants.Epoch. The start moment is the first day of the start month
 * and the end moment is the last day of the end month. Boundary dates come from
 * GetDateForPeriodPart with month offsets.
 */
using System;
using NodaTime;
using Shared.CQS;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class DetermineMonthPeriodStartAndEndIDs : IQueryHandler<DeterminePeriodStartAndEndIDsQuery, PeriodStartAndEnd>
    {
        public PeriodStartAndEnd Handle(DeterminePeriodStartAndEndIDsQuery query)
        {
            var periodStartDate = GetPeriodStartDate(query.QueryPeriod, query.CurrentDate);
            var periodEndDate = GetPeriodEndDate(query.QueryPeriod, query.CurrentDate);

            return new PeriodStartAndEnd
            {
                Start = new PeriodPoint
                {
                    Id = GetNumberOfMonthsSinceEpoch(periodStartDate),
                    Moment = new LocalDate(periodStartDate.Year, periodStartDate.Month, 1)
                },
                End = new PeriodPoint
                {
                    Id = GetNumberOfMonthsSinceEpoch(periodEndDate),
                    Moment = GetDateAtEndOfMonth(periodEndDate)
                }
            };
        }

        private LocalDate GetDateAtEndOfMonth(LocalDate date)
        {
            // Asking the date's own calendar for the month length handles leap years: any date in
            // February 2024 gives the 29th.
            var lastDay = date.Calendar.GetDaysInMonth(date.Year, date.Month);

            return new LocalDate(date.Year, date.Month, lastDay);
        }

        private int GetNumberOfMonthsSinceEpoch(LocalDate dateTime)
        {
            var epoch = PeriodConstants.Epoch;

            // Only year and month count, so the day is ignored: 2002-03-15 gives 12 + 2 = 14, and
            // dates before 2001 give negative ids.
            var months = (dateTime.Year - epoch.Year) * 12 + (dateTime.Month - epoch.Month);

            return months;
        }

        private LocalDate GetPeriodEndDate(QueryPeriod queryPeriod, DateTime currentDate)
        {
            return GetDateForPeriodPart.GetDate(queryPeriod.End.IsOffset, queryPeriod.End.Offset, queryPeriod.End.Actual,
                currentDate, PeriodPartType.Month);
        }

        private LocalDate GetPeriodStartDate(QueryPeriod queryPeriod, DateTime currentDate)
        {
            return GetDateForPeriodPart.GetDate(queryPeriod.Start.IsOffset, queryPeriod.Start.Offset, queryPeriod.Start.Actual,
                currentDate, PeriodPartType.Month);
        }
    }
}
