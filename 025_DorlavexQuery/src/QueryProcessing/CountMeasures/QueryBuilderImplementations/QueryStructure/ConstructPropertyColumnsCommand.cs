/*
 * Input for ConstructPropertyColumns: the dimension's ID and name come from Dimension, and each
 * entry of Properties is resolved through Metadata.
 */
using Dorlavex.Database.Metadata;
using System.Collections.Generic;
using QueryXml = Dorlavex.QueryModels.QueryXml;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure
{
    class ConstructPropertyColumnsCommand
    {
        internal Dimension Dimension { get; set; }

        internal MetadataLookupHelper Metadata { get; set; }

        internal IList<QueryXml.Property> Properties { get; set; }
    }
}
