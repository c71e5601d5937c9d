/*
 * For cloud organisations, drops integrations written in C# or JSON Sync unless the custom-action
 * C# feature flag is on. Otherwise the list passes through unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Dorlavex.Master.Models.Solutions;
using Dorlavex.Master.Repositories;
using Dorlavex.Identity;

namespace Dorlavex.Master.Contexts.Solutions
{
    public class SolutionTemplateIntegrationFilter : ISolutionTemplateIntegrationFilter
    {
        private IFeatureFlagRepository FeatureFlagRepository { get; }
        private IOrganisation Organisation { get; }

        public SolutionTemplateIntegrationFilter(IFeatureFlagRepository featureFlagRepository, IOrganisation organisation)
        {
            FeatureFlagRepository = featureFlagRepository;
            Organisation = organisation;
        }

        public List<Integration> FilterDeprecatedIntegrations(List<Integration> solutionIntegrations)
        {
            if (Organisation.IsCloud && !FeatureFlagRepository.Feature_EnableCustomActionCSharpAccess)
            {
                // Language is compared exactly and case-sensitively, and this branch returns a new
                // list, while the pass-through branch returns the caller's own list instance.
                return solutionIntegrations.Where(integration =>
                        integration.Language != "C#"
                        && integration.Language != "JSON Sync"
                ).ToList();
            }

            return solutionIntegrations;
        }
    }
}
