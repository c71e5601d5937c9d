/*
 * Copies the query's current date onto the structure and chooses its database. The restriction's
 * SubDatabase is used when it is set and not blank; otherwise the metadata's database name is
 * used.
 */
using System;

namespace Dorlavex.Query.QueryProcessing.CountMeasures.QueryBuilderImplementations.QueryStructure
{
    internal static class SetCommonPropertiesForStructure
    {
        internal static void ForQueryBuilderQuery(OverallQueryStructure structure, QueryBuilderQuery query)
        {
            structure.CurrentDateTime = query.CurrentDate;
            structure.DatabaseName = String.IsNullOrWhiteSpace(structure.Restriction?.SubDatabase)
                    ? query.DatabaseMetadata.DatabaseName
                    : structure.Restriction.SubDatabase;
        }
    }
}
