/*
 * Narrows count measures to those covered by a user's restriction, matching measure names against
 * the restriction's dimension names.
 */
using System.Collections.Generic;
using System.Linq;
using static Dorlavex.Database.Constants;
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Loaders.DatabaseMetadata;

public class CountMeasures
{
    /// <summary>
    /// With no restriction dimensions, the caller's own list is returned rather than a copy.
    /// </summary>
    public static List<Measure> ApplyUserRestrictions(List<Measure> countMeasures, RestrictionXml splitXml)
    {
        // If there are no user restrictions, we don't need to do anything
        if (splitXml.Dimensions == null || splitXml.Dimensions.Count == 0) return countMeasures;
        // Example: measures A, B and C with restriction dimensions B and D leave only B, and input
        // order is kept.
        var filteredCountMeasures = new List<Measure>();

        foreach (var countMeasure in countMeasures)
            if (splitXml.Dimensions.Any(sm => sm.Name == countMeasure.Name))
                filteredCountMeasures.Add(countMeasure);

        return filteredCountMeasures;
    }
}
