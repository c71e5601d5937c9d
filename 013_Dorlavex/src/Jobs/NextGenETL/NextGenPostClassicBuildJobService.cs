/*
 * Drives the C2M build Lambda named by Settings.BuildLambdaName with stop, status and build
 * requests. The build requests are either full builds or update builds. Each public method opens
 * its own facade, invokes the Lambda synchronously and logs the response status. Errors raised
 * inside the try blocks are logged and not rethrown. RestartLatestJobIfNotCompletedOrCanceled
 * combines the others: it asks for the build's status, cancels a build still in progress through
 * CancelExistingJob, and then starts a full build through Run. Full builds take their size and
 * count figures from the latest build log; update builds send a time window, stream and filters
 * instead.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using NLog;
using Dorlavex.App.Settings;
using Dorlavex.Identity;
using Dorlavex.Jobs.NextGenETL.Api;
using Dorlavex.Jobs.NextGenETL.Models;
using Dorlavex.Master.AWS.Lambda;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Jobs.NextGenETL
{
    public class NextGenPostClassicBuildJobService : INextGenPostClassicBuildJobService
    {
        public NextGenPostClassicBuildJobService(IAWSLambdaFacadeFactory awsLambdaFacadeFactory, IOrganisation organisation, INextGenETLSettings settings, ILogBuildContext logBuildContext)
        {
            AWSLambdaFacadeFactory = awsLambdaFacadeFactory ?? throw new ArgumentNullException(nameof(awsLambdaFacadeFactory));
            Organisation = organisation ?? throw new ArgumentNullException(nameof(organisation));
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
            LogBuildContext = logBuildContext ?? throw new ArgumentNullException(nameof(logBuildContext));
        }

        private static readonly Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        private IAWSLambdaFacadeFactory AWSLambdaFacadeFactory { get; }
        private IOrganisation Organisation { get; }
        private INextGenETLSettings Settings { get; }
        private ILogBuildContext LogBuildContext { get; }
        private string BuildId { get; }

        /// <summary>
        /// This sends a StopRequest for the given build. The request is built before the try, so an
        /// exception while building it reaches the caller, while failures during the invocation are
        /// only logged.
        /// </summary>
        public void CancelExistingJob(int databaseID, int designVersion, string buildId)
        {
            Logger.Info("Cancelling Next Gen C2M build for database {database.id}", databaseID);

            var stopRequest = new StopRequest(Organisation.ID.Value, databaseID, designVersion, buildId);

            using (var awsLambdaFacade = AWSLambdaFacadeFactory.Get())
            {
                try
                {
                    var lambdaResponse = awsLambdaFacade.InvokeSynchronously<ApiResponse>(Settings.BuildLambdaName.Value, stopRequest);
                    // The null-conditional keeps a null response from throwing while it is logged.
                    Logger.Info("Next Gen C2M STOP for database {database.id} lambda response {Response})", databaseID, lambdaResponse?.Status);
                }
                catch (Exception x)
                {
                    Logger.Error(x, "Failed Next Gen C2M build for database {database.id}", databaseID);
                }
            }
        }

        /// <summary>
        /// The build's status decides what happens. End states return without building, IN_PROGRESS
        /// cancels the running build first, and every other status goes straight on to a new build.
        /// </summary>
        public void RestartLatestJobIfNotCompletedOrCanceled(int databaseID, int designVersion, string buildId, string databaseName)
        {
            Logger.Info("Restarting Next Gen C2M build for database {database.id}", databaseID);

            var statusRequest = new StatusRequest(Organisation.ID.Value, databaseID, designVersion, buildId);

            using (var awsLambdaFacade = AWSLambdaFacadeFactory.Get())
            {
                try
                {
                    var lambdaResponse = awsLambdaFacade.InvokeSynchronously<ApiResponse>(Settings.BuildLambdaName.Value, statusRequest);

                    // Throwing here sends a null response into the catch below, so it is logged
                    // and no new build starts.
                    if (lambdaResponse is null)
                        throw new NullReferenceException("build-api Lambda response is null");

                    switch (lambdaResponse.Status)
                    {
                        // We return without building if the status call returns
                        // any of the status below
                        case ResponseStatus.NOT_FOUND:
                        case ResponseStatus.FAILED:
                        case ResponseStatus.CANCELED:
                        case ResponseStatus.COMPLETED:
                            Logger.Info("Build already in an END state, not restarting");
                            return;

                        // Our status check confirms that a job is in progress, so we cancel
                        // that current job then start a new one
                        case ResponseStatus.IN_PROGRESS:
                            Logger.Info("Build in progress, cancelling");
                            // CancelExistingJob opens its own facade and swallows its own errors,
                            // so the new build still starts even if cancellation failed.
                            CancelExistingJob(databaseID, designVersion, buildId);
                            break;

                        default:
                            break;
                    }

                    // The new build gets a fresh Guid as its ID rather than reusing buildId. Run
                    // catches its own exceptions, so the catch below does not see a failed start.
                    Run(databaseID, databaseName, designVersion, Guid.NewGuid().ToString());
                }
                catch (Exception x)
                {
                    Logger.Error(x, "Failed Next Gen C2M build for database {database.id}", databaseID);
                }
            }
        }

        /// <summary>
        /// Starts a FULL build. The core database figures come from the latest build log for this
        /// database and design version, and each figure is 0 when no log exists.
        /// </summary>
        public void Run(int databaseID, string databaseName, int designVersion, string buildId)
        {
            Logger.Info("Starting Next Gen C2M build for database {database.id} ({database.name})", databaseID, databaseName);

            using (var awsLambdaFacade = AWSLambdaFacadeFactory.Get())
            {
                try
                {
                    LogBuild logBuild = LogBuildContext.FindLatestForDatabase(databaseID, designVersion);

                    // Size is multiplied by 1024 and cast to long, so a Size of 3 becomes 3072. A
                    // missing log gives 0 through the null-coalescing operator.
                    var size = (long)(logBuild?.Size * 1024 ?? 0);

                    var buildRequest = new BuildRequest(
                       Organisation.ID.Value,
                       databaseID,
                       buildId,
                       new ExtractionC2M(Organisation.DatabaseHost, databaseName, new CoreDatabaseInfo(size, logBuild?.TransactionCount ?? 0, logBuild?.StreamCount ?? 0, logBuild?.DimensionCount ?? 0, logBuild?.Time ?? 0), null),
                       new IngestionParameters(Dorlavex.Jobs.NextGenETL.Models.IngestionType.FULL),
                       designVersion);

                    var lambdaResult = awsLambdaFacade.InvokeSynchronously<ApiResponse>(Settings.BuildLambdaName.Value, buildRequest);
                    Logger.Info("Next Gen C2M build for database {database.id} ({database.name} lambda response {Response})", databaseID, databaseName, lambdaResult?.Status);
                }
                catch (Exception x)
                {
                    Logger.Error(x, "Failed Next Gen C2M build for database {database.id} ({database.ame})", databaseID, databaseName);
                }
            }
        }

        /// <summary>
        /// Starts an UPDATE build limited to a time window, a stream and dimension filters. Unlike
        /// Run, it sends null in place of the core database figures.
        /// </summary>
        public void Update(int databaseId, string databaseName, int designVersion, DateTime end, IEnumerable<Master.BFP.Models.DimensionFilter> filters, DateTime start, string stream, string buildId)
        {
            Logger.Info("Starting Next Gen C2M build for database {database.id} ({database.name}). Stream: {Stream}", databaseId, databaseName, stream);

            using (var awsLambdaFacade = AWSLambdaFacadeFactory.Get())
            {
                try
                {
                    // Each filter's values are copied into a list of object. A null filters
                    // argument makes Select throw, and the catch below logs that.
                    var updateFilters = filters.Select(f => new UpdateFilter(f.Dimension, f.Filters.ToList<object>())).ToList();

                    var update = new Api.UpdateParameters(
                        DateTime.SpecifyKind(start, DateTimeKind.Utc),
                        DateTime.SpecifyKind(end, DateTimeKind.Utc),
                        stream,
                        updateFilters);

                    var buildRequest = new BuildRequest(
                       Organisation.ID.Value,
                       databaseId,
                       buildId,
                       new ExtractionC2M(Organisation.DatabaseHost, databaseName, null, update),
                       new IngestionParameters(Dorlavex.Jobs.NextGenETL.Models.IngestionType.UPDATE),
                       designVersion);

                    var lambdaResult = awsLambdaFacade.InvokeSynchronously<ApiResponse>(Settings.BuildLambdaName.Value, buildRequest);
                    Logger.Info("Next Gen C2M update build for database {database.id} ({databaseName}, stream: {Stream}) lambda response {Response})", databaseId, databaseName, stream, lambdaResult?.Status);
                }
                catch (Exception x)
                {
                    Logger.Error(x, "Failed Next Gen C2M update build for database {database.id} ({databaseName}). Stream: {Stream}", databaseId, databaseName, stream);
                }
            }
        }

        /// <summary>
        /// When the organisation has no subdomain, the literal "local" is returned.
        /// </summary>
        private string GetSubdomain()
        {
            return Organisation.Subdomain.Map(s => s.Value).GetValueOrDefault("local");
        }
    }
}
