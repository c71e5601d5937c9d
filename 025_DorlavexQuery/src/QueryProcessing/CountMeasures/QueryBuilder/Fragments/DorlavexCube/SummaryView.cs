/*
 * Builds bracketed column names for the summary view from numeric ids. Three negative period type
 * ids map to word names, and every other id is written as its number. So QuotedPeriodColumn(-2)
 * gives [Period_Month] and QuotedPeriodColumn(7) gives [Period_7].
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilder.Fragments.DorlavexCube
{
    internal static class SummaryView
    {
        private const int DayPeriodTypeId = -1;
        private const int MonthPeriodTypeId = -2;
        private const int YearPeriodTypeId = -3;

        public static string GetPeriodNamePart(int periodTypeId)
        {
            switch (periodTypeId)
            {
                case DayPeriodTypeId:
                    return "Day";
                case MonthPeriodTypeId:
                    return "Month";
                case YearPeriodTypeId:
                    return "Year";
                default:
                    // Any id other than -1, -2 and -3, including other negatives, falls through to
                    // its decimal text, e.g. -4 becomes "-4" and the column becomes [Period_-4].
                    return periodTypeId.ToString();
            }
        }

        internal static class Columns
        {
            internal const string PeriodIndex = "PeriodIndex";
            internal const string StreamId = "StreamsId";
            internal static QuotedIdentifier QuotedStreamId => new QuotedIdentifier(StreamId);
            internal static QuotedIdentifier QuotedPeriodIndex => new QuotedIdentifier(PeriodIndex);
            internal static QuotedIdentifier QuotedPeriodColumn(int periodTypeId)
            {
                var periodNamePart = GetPeriodNamePart(periodTypeId);
                var columnName = "Period_" + periodNamePart;
                return new QuotedIdentifier(columnName);
            }

            /// <summary>
            /// Dimension and measure columns are prefixed names, e.g. dimension 12 gives
            /// [Branch_12] and measure 5 gives [Scalar_5].
            /// </summary>
            internal static QuotedIdentifier ForDimensionId(int dimensionId) => new QuotedIdentifier($"Branch_{dimensionId}");
            internal static QuotedIdentifier ForMeasureId(int measureId) => new QuotedIdentifier($"Scalar_{measureId}");
        }
    }
}
