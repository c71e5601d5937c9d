/*
 * Builds a scheduler for a given database build request type. The global build delay decides which
 * scheduler is made: a positive delay yields a deferring scheduler that staggers builds by that
 * delay, while zero or a negative delay yields an instant scheduler. Separately, the request type
 * decides how each build is handed over: post-sync requests are queued in the calling thread
 * through the build job service, and all others first go through a Hangfire background job.
 */
using Hangfire;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Repositories;
using Dorlavex.Models.Hangfire.Context;
using Shared.Web.Infrastructure;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    /// <inheritdoc />
    [ExcludeFromCodeCoverage]
    public class BuildSchedulerFactory : IBuildSchedulerFactory
    {
        /// <summary>
        /// Read on every Create call, so the delay in force when a scheduler is made decides its
        /// kind.
        /// </summary>
        private readonly IGlobalBuildDelayProvider _globalBuildDelayProvider;
        private readonly IAppContextProvider _appContextProvider;
        private readonly IBuildDeferralCalculator _buildScheduleCalculator;
        private readonly ICancelBuildsHungInHangfire _cancelBuildsHungInHangfire;
        private readonly IConnectionStringProviderFactory _connectionStringProviderFactory;
        private readonly IMasterExceptionLogger _masterExceptionLogger;
        private readonly Func<IAppContext, IFeatureFlagRepository> _featureFlagRepoProvider;
        private readonly IBuildJobService _buildJobService;
        /// <summary>
        /// Kept lazy and passed on unresolved to InstantBuildScheduler, in line with the
        /// circular-dependency note on BuildJobService's background job client.
        /// </summary>
        private readonly Lazy<IBackgroundJobClient> _lazyBackgroundJobClient;

        public BuildSchedulerFactory(IGlobalBuildDelayProvider globalBuildDelayProvider, IAppContextProvider appContextProvider, IBuildDeferralCalculator buildScheduleCalculator, ICancelBuildsHungInHangfire cancelBuildsHungInHangfire, IConnectionStringProviderFactory connectionStringProviderFactory, IMasterExceptionLogger masterExceptionLogger, Func<IAppContext, IFeatureFlagRepository> featureFlagRepoProvider, IBuildJobService buildJobService, Lazy<IBackgroundJobClient> lazyBackgroundJobClient)
        {
            // Every dependency is required; a null one fails here at construction rather than when
            // a scheduler is first used.
            _globalBuildDelayProvider = globalBuildDelayProvider ?? throw new ArgumentNullException(nameof(globalBuildDelayProvider));
            _appContextProvider = appContextProvider ?? throw new ArgumentNullException(nameof(appContextProvider));
            _buildScheduleCalculator = buildScheduleCalculator ?? throw new ArgumentNullException(nameof(buildScheduleCalculator));
            _cancelBuildsHungInHangfire = cancelBuildsHungInHangfire ?? throw new ArgumentNullException(nameof(cancelBuildsHungInHangfire));
            _connectionStringProviderFactory = connectionStringProviderFactory ?? throw new ArgumentNullException(nameof(connectionStringProviderFactory));
            _masterExceptionLogger = masterExceptionLogger ?? throw new ArgumentNullException(nameof(masterExceptionLogger));
            _featureFlagRepoProvider = featureFlagRepoProvider ?? throw new ArgumentNullException(nameof(featureFlagRepoProvider));
            _buildJobService = buildJobService ?? throw new ArgumentNullException(nameof(buildJobService));
            _lazyBackgroundJobClient = lazyBackgroundJobClient ?? throw new ArgumentNullException(nameof(lazyBackgroundJobClient));
        }

        public IBuildScheduler Create(DatabaseBuildRequestType buildRequestType)
        {
            var globalDelay = _globalBuildDelayProvider.GetBuildDelay();
            // The strategy is built before the delay check because both kinds of scheduler take
            // it.
            var enqueueStrategy = CreateEnqueueStrategy(buildRequestType);

            if (globalDelay > TimeSpan.Zero)
            {
                // A new details-provider factory is made on each call, with the current global
                // delay passed as the stagger delay for the staggered details provider.
                var buildDetailsProviderFactory = new BuildDetailsProviderFactory(globalDelay, _featureFlagRepoProvider);
                return new DeferringBuildScheduler(_appContextProvider, buildDetailsProviderFactory, _buildScheduleCalculator, _cancelBuildsHungInHangfire, _connectionStringProviderFactory, _masterExceptionLogger, enqueueStrategy);
            }

            return new InstantBuildScheduler(enqueueStrategy, _lazyBackgroundJobClient);
        }

        private IEnqueueStrategy CreateEnqueueStrategy(DatabaseBuildRequestType buildRequestType)
        {
            // Post-sync requests go to SynchronousEnqueueStrategy, which creates the job and
            // updates the status immediately; all other requests use FireAndForgetEnqueueStrategy.
            return buildRequestType.IsPostSync()
                ? new SynchronousEnqueueStrategy(_buildJobService)
                : new FireAndForgetEnqueueStrategy(_buildJobService);
        }
    }
}
