/*
 * Rewrites a query in place into Search mode for one dimension, then hands it the chosen
 * properties for that dimension.
 */
using System.Collections.Generic;
using Dorlavex.QueryModels;

namespace Dorlavex.Models.QueryExecution.ListEntities
{
    internal static class ConvertQueryToListEntities
    {
        public static void Convert(QueryXml query, string dimension, IEnumerable<string> propertiesToUse)
        {
            query.View.Mode = "Search";
            query.View.Dimension = dimension;
            query.Properties(dimension, propertiesToUse);
        }
    }
}
