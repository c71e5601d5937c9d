using Dorlavex.Database.Metadata;
using System.Linq;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure
{
    class GetDatabaseScalarsForExpressionReplacement
    {
        // Longest name first, so a shorter name cannot match part of a longer one.
        internal static IOrderedEnumerable<Measure> ForMetadataLookup(MetadataLookupHelper lookupHelper)
        {
            return lookupHelper
                .GetScalarMeasures()
                .OrderByDescending(m => m.Name.Length);
        }
    }
}
