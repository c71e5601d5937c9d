/*
 * Turns one boundary into a date. A fixed boundary uses its set date, and an offset boundary
 * shifts the current date by that many days, months or years.
 */
using System;
using NodaTime;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal static class GetDateForPeriodPart
    {
        internal static LocalDate GetDate(bool isOffset, int? offset, DateTime? setDate,
                                          DateTime currentDate, PeriodPartType periodPartType)
        {
            // The matching nullable must hold a value: Value throws InvalidOperationException for
            // a fixed boundary without a date or an offset boundary without an offset.
            if (!isOffset)
            {
                return LocalDate.FromDateTime(setDate.Value);
            }

            return GetDateWithOffset(offset.Value, currentDate, periodPartType);
        }

        private static LocalDate GetDateWithOffset(int offset, DateTime currentDate, PeriodPartType periodPartType)
        {
            var currentLocalDate = LocalDate.FromDateTime(currentDate);

            switch (periodPartType)
            {
                case PeriodPartType.Day:
                    return currentLocalDate.PlusDays(offset);
                case PeriodPartType.Month:
                    // The month handler uses only the year and month of this result and replaces
                    // the day.
                    return currentLocalDate.PlusMonths(offset);
                case PeriodPartType.Year:
                    return currentLocalDate.PlusYears(offset);
                default:
                    throw new Exception($"Unknown period part type {periodPartType}");
            }
        }
    }
}
