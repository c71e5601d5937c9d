/*
 * Schedules database builds through Hangfire with a delay for each database. For a set of
 * organisations, it groups subdomains by SQL server and opens a session per subdomain to cancel
 * hung builds and collect the databases due to build. It then asks the deferral calculator for an
 * enqueue time per database within each server group and hands every deferral to the enqueue
 * strategy. For explicit build requests it does the same calculation for the requested databases
 * within one existing app context. A failing subdomain is logged and skipped, so the other
 * subdomains still schedule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hangfire;
using static Dorlavex.Hangfire.JobHelper;
using Dorlavex.Identity;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild;
using Dorlavex.Models.Hangfire.Context;
using Dorlavex.Models.Master;
using Shared.App.Session;
using IAppContextProvider = Dorlavex.Models.Hangfire.Context.IAppContextProvider;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public class DeferringBuildScheduler : IBuildScheduler
    {
        private static readonly NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly IMasterExceptionLogger _masterExceptionLogger;
        private readonly IAppContextProvider _appContextProvider;
        private readonly IBuildDetailsProviderFactory _buildDetailsProviderFactory;
        private readonly IBuildDeferralCalculator _buildDeferralCalculator;
        private readonly ICancelBuildsHungInHangfire _cancelBuildsHungInHangfire;
        private readonly IConnectionStringProviderFactory _connectionStringProviderFactory;
        private readonly IEnqueueStrategy _enqueueStrategy;

        public DeferringBuildScheduler(
            IAppContextProvider appContextProvider,
            IBuildDetailsProviderFactory buildDetailsProviderFactory,
            IBuildDeferralCalculator buildDeferralCalculator,
            ICancelBuildsHungInHangfire cancelBuildsHungInHangfire,
            IConnectionStringProviderFactory connectionStringProviderFactory,
            IMasterExceptionLogger masterExceptionLogger,
            IEnqueueStrategy enqueueStrategy)
        {
            #region Validation

            // All seven dependencies are required; a null argument throws at construction.
            _appContextProvider = appContextProvider ?? throw new ArgumentNullException(nameof(appContextProvider));
            _buildDetailsProviderFactory = buildDetailsProviderFactory ??
                                           throw new ArgumentNullException(nameof(buildDetailsProviderFactory));
            _buildDeferralCalculator = buildDeferralCalculator ??
                                       throw new ArgumentNullException(nameof(buildDeferralCalculator));
            _cancelBuildsHungInHangfire = cancelBuildsHungInHangfire ??
                                          throw new ArgumentNullException(nameof(cancelBuildsHungInHangfire));
            _connectionStringProviderFactory = connectionStringProviderFactory ??
                                               throw new ArgumentNullException(nameof(connectionStringProviderFactory));

            #endregion Validation

            _masterExceptionLogger = masterExceptionLogger ?? throw new ArgumentNullException(nameof(masterExceptionLogger));
            _enqueueStrategy = enqueueStrategy ?? throw new ArgumentNullException(nameof(enqueueStrategy));
        }

        public void Schedule(IEnumerable<HangfireOrganisation> organisations)
        {
            // One timestamp is shared by every group, so database selection and deferral
            // calculation use the same moment.
            var atTime = DateTimeOffset.UtcNow;
            var buildDeferrals = new List<DatabaseBuildDeferral>();
            // Organisations without a SQL server ID fall into one shared group keyed -1, and each
            // group yields only subdomain strings. Deferrals are calculated per group, so the
            // staggering of builds on one server is computed together.
            foreach (var group in organisations.GroupBy(organisation => organisation.SqlServerId ?? -1,
                                                        organisation => organisation.Subdomain))
            {
                var buildDetails = GetBuildDetails(atTime, group);
                var deferrals = _buildDeferralCalculator.GetDeferrals(atTime, buildDetails);
                buildDeferrals.AddRange(deferrals);
            }
            // Enqueueing runs in ascending DatabaseId order across all groups, and each build is
            // tagged as scheduled by time.
            foreach (var deferral in buildDeferrals.OrderBy(deferral => deferral.DatabaseId))
            {
                var buildRequest = new BuildRequest(deferral.DatabaseId, DatabaseBuildRequestType.SCHEDULED_BY_TIME);
                _enqueueStrategy.Apply(Subdomain.Create(deferral.Subdomain), buildRequest, deferral.EnqueueAt);
            }
        }

        public void Schedule(IEnumerable<BuildRequest> buildRequests, Shared.Web.Infrastructure.IAppContext appContext)
        {
            var buildDetailsProvider = _buildDetailsProviderFactory.Create(appContext);
            var buildDetails = buildDetailsProvider.GetBuildDetails(buildRequests.Select(request => request.DatabaseID));
            // Deferrals are keyed by DatabaseId. Two deferrals for one ID make ToDictionary throw,
            // and a request with no deferral makes the lookup below throw KeyNotFoundException.
            var buildDeferrals =
                _buildDeferralCalculator.GetDeferrals(DateTimeOffset.UtcNow, buildDetails)
                    .ToDictionary(deferral => deferral.DatabaseId, deferral => deferral);
            // buildRequests is enumerated a second time here, after supplying the IDs above.
            foreach (var buildRequest in buildRequests)
            {
                var deferral = buildDeferrals[buildRequest.DatabaseID];
                _enqueueStrategy.Apply(Subdomain.Create(deferral.Subdomain), buildRequest, deferral.EnqueueAt);
            }
        }

        private IEnumerable<DatabaseBuildDetail> GetBuildDetails(DateTimeOffset atTime,
                                                                 IEnumerable<string> subdomains)
        {
            var details = new List<DatabaseBuildDetail>();
            foreach (var subdomain in subdomains)
            {
                try
                {
                    // An explicit session for the subdomain gives access to its master context,
                    // and the context is disposed after each subdomain.
                    using (var appContext = _appContextProvider.Get(CurrentSession.CreateExplicit("dorlavex", subdomain, new IsCloudy())))
                    {
                        var masterContext = appContext.Master;
                        CancelBuildsHungInHangfire(masterContext);
                        // atTime.DateTime is the UTC clock value without its offset, because
                        // atTime came from UtcNow.
                        var databases = masterContext.DatabaseRepository.GetAllToBuild(atTime.DateTime);
                        var detailsProvider = _buildDetailsProviderFactory.Create(appContext);
                        details.AddRange(detailsProvider.GetBuildDetails(databases.Select(database => database.ID)));
                    }
                }
                catch (Exception ex)
                {
                    // Any failure for this subdomain is written both to NLog and to the master
                    // exception log under DATABASES, using that subdomain's master connection
                    // string. The subdomain then contributes no details and the loop continues.
                    _logger.Error(ex, "Error when attempting to get build details for subdomain {subdomain}.", subdomain);
                    var connectionString = _connectionStringProviderFactory.Create(subdomain).MasterConnectionString;
                    _masterExceptionLogger.LogException(ex, "DATABASES", connectionString);
                }
            }
            return details;
        }

        private void CancelBuildsHungInHangfire(Dorlavex.Master.MasterContext masterContext)
        {
            // Failure here is only logged, so the databases of that subdomain are still collected
            // afterwards.
            try
            {
                _cancelBuildsHungInHangfire.Run(masterContext);
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error when attempting to cancel builds hung in hangfire.");
            }
        }
    }
}
