/*
 * Five day groupings: overdue, all-day, ends, starts-and-ends, starts-and-continues.
 */
namespace Dorlavex.Models.CRMEmail
{
    public enum DayGroup
    {
        Overdue,
        AllDay,
        Ends,
        StartsAndEnds,
        StartsAndContinues,
    }
}
