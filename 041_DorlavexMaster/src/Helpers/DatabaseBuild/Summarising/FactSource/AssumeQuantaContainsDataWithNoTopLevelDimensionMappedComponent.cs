/*
 * Builds a composite fact source that splits streams by whether any data item maps directly to a
 * child dimension. Streams without such a mapping read the period transaction view and the rest
 * read the quanta period table; if every stream has such a mapping, the unfiltered quanta period
 * table is used alone.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Summarising.FactSource
{
    internal class AssumeQuantaContainsDataWithNoTopLevelDimensionMappedComponent : FactSourceQueryComposite
    {
        public AssumeQuantaContainsDataWithNoTopLevelDimensionMappedComponent(PeriodTransactionView periodTransactionView, QuantaPeriodTable quantaPeriodTable, IEnumerable<Stream> allStreams)
        {
            // A lookup returns an empty sequence for a missing key, so either group may be empty
            // without error.
            var lookup = allStreams.ToLookup(s => s.HasAnyDataItemMappedDirectlyToAChildDimension);

            var streamsWithNoMappedChildDimensions = lookup[false];
            var streamsWithMappedChildDimensions = lookup[true];

            if (streamsWithNoMappedChildDimensions.Any())
            {
                Add(new StreamFilteredFactSource(periodTransactionView, streamsWithNoMappedChildDimensions));
                Add(new StreamFilteredFactSource(quantaPeriodTable, streamsWithMappedChildDimensions));
            }
            else
            {
                Add(quantaPeriodTable);
            }
        }
    }
}
