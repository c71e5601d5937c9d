/*
 * Negative ids reserved for the built-in Day, Month and Year period types.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.PeriodRange
{
    internal class PeriodTypes
    {
        internal const int Day = -1;
        internal const int Month = -2;
        internal const int Year = -3;
    }
}
