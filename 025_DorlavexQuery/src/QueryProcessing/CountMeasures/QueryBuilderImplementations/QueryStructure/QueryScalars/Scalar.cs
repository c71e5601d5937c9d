/*
 * Describes one aggregate the query must compute over the summary view: either a distinct count of
 * a dimension or a sum of a database measure. Each aggregate is limited to one stream and an
 * inclusive range of period indexes. The two factory methods fill the fields and then derive
 * SqlName from them, and that name alone decides equality and hashing.
 */
using System.Collections.Generic;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure.QueryScalars
{
    class Scalar
    {
        internal enum ScalarType
        {
            Count,
            Measure
        }

        internal Scalar() { }

        internal int DimensionID { get; set; }

        internal int PeriodEndIndex { get; set; }

        internal string SqlName { get; private set; }

        internal int DatabaseScalarID { get; set; }

        internal int PeriodStartIndex { get; set; }

        internal int StreamID { get; set; }

        internal ScalarType Type { get; set; }

        public override bool Equals(object obj)
        {
            var scalar = obj as Scalar;
            return scalar != null &&
                   SqlName == scalar.SqlName;
        }

        public override int GetHashCode()
        {
            return -1058469234 + EqualityComparer<string>.Default.GetHashCode(this.SqlName);
        }

        /// <summary>
        /// DatabaseScalarID stays 0 for count scalars, as DimensionID does for measure scalars.
        /// </summary>
        internal static Scalar NewCountScalar(int streamID, int startIndex, int endIndex, int dimensionID)
        {
            var newScalar = new Scalar()
            {
                Type = ScalarType.Count,
                StreamID = streamID,
                PeriodStartIndex = startIndex,
                PeriodEndIndex = endIndex,
                DimensionID = dimensionID
            };

            // SqlName is computed once here, so changing the period, stream or ID setters
            // afterwards leaves the old name, and the old equality key, in place.
            newScalar.SqlName = ScalarSQLNameGenerator.ForScalar(newScalar);

            return newScalar;
        }

        internal static Scalar NewMeasureScalar(int streamID, int startIndex, int endIndex, int scalarID)
        {
            var newScalar = new Scalar()
            {
                Type = ScalarType.Measure,
                StreamID = streamID,
                PeriodStartIndex = startIndex,
                PeriodEndIndex = endIndex,
                DatabaseScalarID = scalarID
            };

            newScalar.SqlName = ScalarSQLNameGenerator.ForScalar(newScalar);

            return newScalar;
        }
    }
}
