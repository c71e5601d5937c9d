/*
 * Decides whether a mapping is usable: every database entry needs both a source and a target name,
 * and the dimension, stream, measure, transaction property and defined period mappings of every
 * entry must each report valid.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Master.Helpers.Solution
{
    public class SolutionMappingValidation
    {
        public static bool ValidateMapping(Mapping mapping)
        {
            var isValid = true;

            foreach (var databaseMapping in mapping.Databases)
            {
                // A missing name returns false at once. Otherwise &= runs every IsValid call even
                // after one fails, and a mapping with no database entries counts as valid.
                if (databaseMapping.FromName == null || databaseMapping.ToName == null)
                {
                    return false;
                }

                isValid &= databaseMapping.Dimensions.IsValid();
                isValid &= databaseMapping.Streams.IsValid();
                isValid &= databaseMapping.Measures.IsValid();
                isValid &= databaseMapping.TransactionProperties.IsValid();
                isValid &= databaseMapping.DefinedPeriods.IsValid();
            }

            return isValid;
        }
    }
}
