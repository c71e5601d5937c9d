/*
 * Chooses, per app context, how build details are gathered. When the tenant's
 * Feature_HangfireBuildDelay flag is on, a staggered provider gets a duration calculator over the
 * build log and the configured stagger delay; otherwise the plain provider is used, which applies
 * no staggering.
 */
using System;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Repositories;
using Shared.Web.Infrastructure;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class BuildDetailsProviderFactory : IBuildDetailsProviderFactory
    {

        private readonly TimeSpan _buildStaggerDelay;
        private readonly Func<IAppContext, IFeatureFlagRepository> _featureFlagRepoProvider;

        public BuildDetailsProviderFactory(TimeSpan buildStaggerDelay, Func<IAppContext, IFeatureFlagRepository> featureFlagRepoProvider)
        {
            _buildStaggerDelay = buildStaggerDelay;
            // The repository lookup is required up front; the stagger delay is stored as given,
            // without a check.
            _featureFlagRepoProvider = featureFlagRepoProvider ?? throw new ArgumentNullException(nameof(featureFlagRepoProvider));;
        }

        public IBuildDetailsProvider Create(IAppContext appContext)
        {
            var featureFlag = _featureFlagRepoProvider(appContext);
            var hangfireBuildDelayEnabled = featureFlag.Feature_HangfireBuildDelay;
            var subdomain = appContext.Subdomain;

            if (hangfireBuildDelayEnabled)
            {
                return new StaggeredBuildDetailsProvider(new LastBuildDurationCalculator(appContext.Master.LogBuild), _buildStaggerDelay, subdomain);
            }

            return new BuildDetailsProvider(subdomain);
        }
    }
}
