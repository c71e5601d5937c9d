namespace Shared
{
    /// <summary>
    /// How date range A stands to date range B (see DateRangeChecker). The parts name the same results
    /// in several ways, so the aliases share a value.
    /// </summary>
    public enum DateRangeResult
    {
        NoOverlap = 0,
        AEqualsB = 1,
        /// <summary>A lies within B.</summary>
        AInB = 2,
        /// <summary>B lies within A.</summary>
        BInA = 3,
        /// <summary>The ranges share some days, and neither holds the other.</summary>
        Overlap = 4,

        firstInsideSecond = AInB,
        SubPeriod = AInB,
        firstContainsSecond = BInA,
        SuperSet = BInA,
        overlap = Overlap,
    }
}
