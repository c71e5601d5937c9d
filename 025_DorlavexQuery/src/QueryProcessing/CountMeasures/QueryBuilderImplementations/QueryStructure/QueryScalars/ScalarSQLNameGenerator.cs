/*
 * Builds a scalar's SQL name from its type, ID, stream and period range. For example, a count on
 * dimension 3, stream 2, indexes 4 to 6 gives Count_3_2_4_6, and a single index 5 gives
 * Count_3_2_5.
 */
namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars
{
    static class ScalarSQLNameGenerator
    {
        internal static string ForScalar(Scalar scalar)
        {
            var range = scalar.PeriodStartIndex == scalar.PeriodEndIndex
                ? $"{scalar.PeriodStartIndex}"
                : $"{scalar.PeriodStartIndex}_{scalar.PeriodEndIndex}";

            if (scalar.Type == Scalar.ScalarType.Count)
            {
                return $"Count_{scalar.DimensionID}_{scalar.StreamID}_{range}";
            }

            return $"Scalar_{scalar.DatabaseScalarID}_{scalar.StreamID}_{range}";
        }
    }
}
