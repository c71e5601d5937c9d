/*
 * Day, month and year ids count from this date as id 0.
 */
using NodaTime;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal static class PeriodConstants
    {
        internal static readonly LocalDate Epoch = new LocalDate(2001, 1, 1);
    }
}
