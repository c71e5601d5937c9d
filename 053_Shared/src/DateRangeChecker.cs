using System;

namespace Shared
{
    /// <summary>
    /// Compares two date ranges whose start and end are both included.
    /// </summary>
    public static class DateRangeChecker
    {
        /// <summary>
        /// Equal ranges give AEqualsB; ranges that only touch on one shared day overlap.
        /// </summary>
        public static DateRangeResult Check(DateTime aStart, DateTime aEnd, DateTime bStart, DateTime bEnd)
        {
            if (aEnd < bStart || bEnd < aStart)
                return DateRangeResult.NoOverlap;
            if (aStart == bStart && aEnd == bEnd)
                return DateRangeResult.AEqualsB;
            if (aStart >= bStart && aEnd <= bEnd)
                return DateRangeResult.AInB;
            if (bStart >= aStart && bEnd <= aEnd)
                return DateRangeResult.BInA;
            return DateRangeResult.Overlap;
        }
    }
}
