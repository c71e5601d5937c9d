using Dorlavex.SharedModels;
using Shared.CQS;
using System.Collections.Generic;

namespace Dorlavex.Query.ListEntities
{
    /// <summary>
    /// Query for listing entities for a given dimension.
    /// </summary>
    public class ListEntitiesForGivenDimensionQuery : IQuery<IList<DatabaseEntityAndPropertiesResult>>
    {
        /// <summary>
        /// Gets or sets the name of the dimension.
        /// </summary>
        public string DimensionName { get; set; }

        /// <summary>
        /// Gets or sets the name of the measure.
        /// </summary>
        public string MeasureName { get; set; }

        /// <summary>
        /// Gets or sets the normalized restriction.
        /// </summary>
        public NormalizedRestriction Restrictions { get; set; }

        /// <summary>
        /// Gets or sets the stream ids.
        /// </summary>
        public IEnumerable<int> StreamIds { get; set; }

        /// <summary>
        /// Gets or sets the activity filter.
        /// </summary>
        public string ActivityFilter { get; set; }
    }
}
