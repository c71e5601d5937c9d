/*
 * Names three default period granularities, each with a fixed negative integer value.
 */
namespace Dorlavex.Query
{
    public enum DefaultPeriodType
    {
        Year = -3,
        Month = -2,
        Day = -1
    }
}
