/*
 * Finds the dimension metadata entry whose name matches the query. Finance and nesting queries
 * that have a level use the dimension at that level, and trial-balance queries with no level use
 * the detail dimension. Every other case uses the view's own dimension.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.ProcessedQueryResult.QueryResultProcessing.ColumnFactory
{
    internal class DimensionMetadataGetter
    {
        public DimensionMetadataGetter(IReadOnlyCollection<Dimension> dimensions, QueryXml query)
        {
            Dimensions = dimensions;
            Query = query;
        }

        private IReadOnlyCollection<Dimension> Dimensions { get; }

        private QueryXml Query { get; }

        /// <summary>
        /// Returns null when no entry has the matching name; SingleOrDefault throws if two entries
        /// share that name.
        /// </summary>
        public Dimension GetMatchingDimension(int? level)
        {
            if (level != null && (Query.IsFinance() || Query.IsNesting()))
            {
                return Dimensions
                       .SingleOrDefault(d => d.Name == Query.View.Levels.GetDimensionByLevelNumber(level.Value));
            }

            if (level == null && Query.IsTrialBalance())
            {
                return Dimensions
                       .SingleOrDefault(d => d.Name == Query.View.Levels.DetailDimension);
            }

            return Dimensions
                   .SingleOrDefault(d => d.Name == Query.View.Dimension);
        }
    }
}
