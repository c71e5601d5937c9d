/*
 * Asks the NextGen build Lambda to delete one database for the current organisation. The request
 * carries the organisation ID, the database ID and the build ID. The Lambda named in the settings
 * is invoked synchronously, and its response status is only logged.
 */
namespace Dorlavex.Jobs.NextGenETL
{
    using Dorlavex.App.Settings;
    using Dorlavex.Identity;
    using Dorlavex.Jobs.NextGenETL.Api;
    using Dorlavex.Master.AWS.Lambda;

    using System;

    using NLog;

    public class NextGenDeleteDatabaseJobService : INextGenDeleteDatabaseJobService
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NextGenDeleteDatabaseJobService(
            IAWSLambdaFacadeFactory awsLambdaFacadeFactory,
            IOrganisation organisation,
            INextGenETLSettings settings)
        {
            // Every dependency is required, so a null one fails at construction rather than at the
            // first delete.
            this.AWSLambdaFacadeFactory = awsLambdaFacadeFactory ?? throw new ArgumentNullException(nameof(awsLambdaFacadeFactory));
            this.Organisation = organisation ?? throw new ArgumentNullException(nameof(organisation));
            this.Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        private IAWSLambdaFacadeFactory AWSLambdaFacadeFactory { get; }

        private IOrganisation Organisation { get; }

        private INextGenETLSettings Settings { get; }

        public void DeleteDatabase(int databaseID, string buildId)
        {
            Logger.Info("Delete database {database.id}", databaseID);

            var requestData = new DeleteRequest(this.Organisation.ID.Value, databaseID, 0, buildId);

            // The Lambda facade is disposed when the call ends, whether or not the invocation
            // throws.
            using (var lambda = this.AWSLambdaFacadeFactory.Get())
            {
                try
                {
                    var response = lambda.InvokeSynchronously<ApiResponse>(this.Settings.BuildLambdaName.Value, requestData);

                    Logger.Info("NextGen DELETE for database {database.id} lambda response {Response})", databaseID, response.Status);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Failed delete NextGen database {database.id}", databaseID);
                }
            }
        }
    }
}
