/*
 * Checks that mappings accompany a solution exactly when SolutionMappingGenerator reports mappings
 * to generate. It then checks that any supplied mappings are valid, throwing NotValidException at
 * the first failure.
 */
using Dorlavex.Master.Helpers.Solution;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.MultiLingual.LanguageResources;
using Dorlavex.QueryModels;
using Shared.Exceptions;

namespace Dorlavex.Master.Contexts.Solutions
{
    internal static class SolutionTemplateMappingsValidator
    {
        public static void ValidateMappingsProvidedWithSolution(Solution toInstall, Mapping mappings)
        {
            var mappingGenerator = new SolutionMappingGenerator(toInstall);
            // A mappings object with no databases counts as not provided, so it satisfies a
            // solution that needs none. It is still passed to ValidateMapping below because it is
            // non-null.
            var mappingsProvided = mappings != null && mappings.Databases.Count != 0;

            if (mappingGenerator.HasMappingToGenerate && !mappingsProvided)
            {
                throw new NotValidException("Solution", "mappings",
                    Language.TheSubmittedSolutionRequiresMappings);
            }

            if (!mappingGenerator.HasMappingToGenerate && mappingsProvided)
            {
                throw new NotValidException("Solution", "mappings",
                    Language.MappingsWereProvidedWhenNotNeeded);
            }

            if (mappings != null)
            {
                var validMapping = SolutionMappingValidation.ValidateMapping(mappings);

                if (!validMapping)
                {
                    throw new NotValidException("Solution", "mappings",
                        Language.InvalidMapping);
                }
            }
        }
    }
}
