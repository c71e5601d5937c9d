/*
 * Chooses the columns used to list a dimension's entities. Code always comes first, and the
 * dimension's second metadata property is added when the dimension has more than one. Single
 * throws if no dimension, or more than one, has the given name.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    public static class GetPropertiesToUseForListingEntities
    {
        public static IEnumerable<string> Get(string dimension, DatabaseMetadata databaseMetadata)
        {
            var dimensionMetadata = databaseMetadata.Dimensions.Single(d => d.Name == dimension);

            var propertiesInOrderToUse = new List<string>
            {
                "Code"
            };

            if (dimensionMetadata.Properties.Count > 1)
            {
                propertiesInOrderToUse.Add(dimensionMetadata.Properties[1].Name);
            }

            return propertiesInOrderToUse;
        }
    }
}
