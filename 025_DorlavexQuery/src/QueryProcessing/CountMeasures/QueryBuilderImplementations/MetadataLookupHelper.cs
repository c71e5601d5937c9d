/*
 * Finds dimensions, properties, measures, scalars, streams and moments in one DatabaseMetadata by
 * name or ID. Name matches use exact string equality. Lookups built on First or Single throw
 * InvalidOperationException when nothing matches, so callers can test a dimension name with
 * HasDimension first.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations
{
    internal class MetadataLookupHelper
    {
        public MetadataLookupHelper(DatabaseMetadata databaseMetadata)
        {
            this.DatabaseMetadata = databaseMetadata;
        }

        internal DatabaseMetadata DatabaseMetadata { get; }

        #region Lookupmethods
        public int GetDimensionId(string dimensionName)
        {
            return this.GetDimension(dimensionName).ID;
        }

        public int GetPropertyId(string dimensionName, string propertyName)
        {
            return this.GetProperty(dimensionName, propertyName).ID;
        }

        /// <summary>
        /// Properties are matched by Title, not by name, within the named dimension.
        /// </summary>
        public Property GetProperty(string dimensionName, string propertyName)
        {
            return this.GetDimension(dimensionName).Properties.First(property => property.Title == propertyName);
        }

        public Measure GetMeasure(string measureName)
        {
            return this.DatabaseMetadata.Measures.First(measure => measure.Name == measureName);
        }

        public int GetMeasureId(string measureName)
        {
            return this.GetMeasure(measureName).ID;
        }

        /// <summary>
        /// The period type must exist exactly once. For a negative period type ID the moment is
        /// computed from periodIndex; otherwise periodIndex is treated as a moment ID and must
        /// match exactly one moment of that type.
        /// </summary>
        public Moment GetMoment(int periodTypeID, int periodIndex)
        {
            var periodType = this.DatabaseMetadata.PeriodTypes.Single(t => t.ID == periodTypeID);
            if (periodTypeID < 0)
            {
                return Moment.FromPeriodIndex(periodType, periodIndex);
            }

            return periodType.Moments.Single(m => m.ID == periodIndex);
        }

        /// <summary>
        /// Pairs a measure with the scalar that has the same name.
        /// </summary>
        public Scalar GetMatchingScalar(Measure measure)
        {
            return this.DatabaseMetadata.Scalars.First(scalar => scalar.Name == measure.Name);
        }

        public List<Measure> GetScalarMeasures()
        {
            return this.DatabaseMetadata.Measures.Where(m => m.IsScalar).ToList();
        }

        public int GetStreamId(string streamName)
        {
            return this.DatabaseMetadata.Streams.First(stream => stream.Name == streamName).ID;
        }

        public Dimension GetDimension(string dimensionName)
        {
            return this.DatabaseMetadata.Dimensions.First(this.GetDimensionMatcher(dimensionName));
        }

        public bool HasDimension(string dimensionName)
        {
            return this.DatabaseMetadata.Dimensions.Any(this.GetDimensionMatcher(dimensionName));
        }
        #endregion

        #region Privatehelpers
        /// <summary>
        /// Shared by GetDimension and HasDimension so both apply the same exact-name test.
        /// </summary>
        private System.Func<Dimension, bool> GetDimensionMatcher(string dimensionName)
        {
            return dimension => dimension.Name == dimensionName;
        }
        #endregion
    }
}
