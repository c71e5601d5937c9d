/*
 * Starts and polls a designer build that runs in an AWS Lambda whose name comes from settings.
 * Each call takes a new Lambda facade from the factory and fills a parameter object with the
 * organisation's ID and subdomain and the build identifiers. It then invokes the Lambda
 * synchronously. Start also sends the database host, the SQL username, the SQL password in
 * envelope-encrypted form and the design serialized as JSON. GetStatus sends only identifiers and
 * returns the Lambda's response to its caller.
 */
using CSharpFunctionalExtensions;
using Newtonsoft.Json;
using NLog;
using Nito.AsyncEx.Synchronous;
using Dorlavex.App.Settings;
using Dorlavex.EventHandlers.DatabaseBuildStarted;
using Dorlavex.Identity;
using Dorlavex.Master.AWS.Lambda;
using Dorlavex.Master.Models.Project;
using Dorlavex.Master.Security;
using System;

namespace Dorlavex.Jobs.NextGenETL
{
    public class NextGenDesignerBuildJobService : INextGenDesignerBuildJobService
    {
        public NextGenDesignerBuildJobService(
            IAWSLambdaFacadeFactory awsLambdaFacadeFactory,
            IEnvelopeEncryptorProvider envelopeEncryptorProvider,
            IOrganisation organisation,
            INextGenETLSettings settings)
        {
            AWSLambdaFacadeFactory = awsLambdaFacadeFactory ?? throw new ArgumentNullException(nameof(awsLambdaFacadeFactory));
            EnvelopeEncryptorProvider = envelopeEncryptorProvider ?? throw new ArgumentNullException(nameof(envelopeEncryptorProvider));
            Organisation = organisation ?? throw new ArgumentNullException(nameof(organisation));
            Settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private IAWSLambdaFacadeFactory AWSLambdaFacadeFactory { get; }
        private IEnvelopeEncryptorProvider EnvelopeEncryptorProvider { get; }
        private IOrganisation Organisation { get; }
        private INextGenETLSettings Settings { get; }

        /// <summary>
        /// Nothing here catches exceptions, so a failure in the factory or the invocation reaches
        /// the caller, unlike in Start.
        /// </summary>
        public LambdaResponse GetStatus(Guid buildID, int databaseID)
        {
            // The facade is disposed when the using block ends, so every call works with its own
            // facade.
            using (var awsLambdaFacade = AWSLambdaFacadeFactory.Get())
            {
                var lambdaName = Settings.DesignerBuildLambdaName;
                var parameters = new GetStatusParameters
                {
                    BuildID = buildID,
                    DatabaseID = databaseID,
                    OrgID = Organisation.ID,
                    Subdomain = GetSubdomain()
                };
                var result = awsLambdaFacade.InvokeSynchronously<LambdaResponse>(lambdaName.Value, parameters);
                return result;
            }
        }

        /// <summary>
        /// The Lambda's status is only written to the log, and any exception is caught and logged
        /// as an error. Callers therefore learn nothing of success or failure from this method.
        /// </summary>
        public void Start(int databaseID, long databaseVersion, Guid buildID, Project design, int designVersion)
        {
            Logger.Info("Starting Next Gen designer build for database {database.id}, build {BuildID}", databaseID, buildID);
            try
            {
                using (var awsLambdaFacade = AWSLambdaFacadeFactory.Get())
                {
                    var lambdaName = Settings.DesignerBuildLambdaName;
                    // The initialization vector, cipher text and encrypted data key all come from
                    // this one result and are sent together, so the receiver gets every part of
                    // the envelope.
                    var encryptedPass = GetEncryptedPassword();

                    var parameters = new StartDesignerBuildParameters
                    {
                        BuildID = buildID,
                        DatabaseID = databaseID,
                        OrgID = Organisation.ID,
                        Subdomain = GetSubdomain(),
                        AesInitVector = encryptedPass.InitializationVector,
                        DatabaseHost = Organisation.DatabaseHost,
                        DatabasePassword = encryptedPass.CipherText,
                        DatabaseUsername = Settings.SqlUserUsername.Value,
                        DatabaseVersion = databaseVersion,
                        DesignJson = JsonConvert.SerializeObject(design, Formatting.None),
                        DesignVersion = designVersion,
                        EncryptedDataKey = encryptedPass.EncryptedDataKey,
                        SyncDatabaseName = Organisation.SyncDatabase
                    };

                    var result = awsLambdaFacade.InvokeSynchronously<LambdaResponse>(lambdaName.Value, parameters);
                    Logger.Info("Next Gen designer build for database {database.id}, build {BuildID} status: {Status}", databaseID, buildID, result.Status);
                }
            }
            catch (Exception x)
            {
                Logger.Error(x, "Starting Next Gen designer build for database {database.id}, build {BuildID} failed", databaseID, buildID);
            }
        }

        /// <summary>
        /// This blocks on the asynchronous Encrypt call. WaitAndUnwrapException rethrows the task's
        /// own exception rather than an AggregateException, so the catch in Start sees the original
        /// error.
        /// </summary>
        private EnvelopeEncryptionResult GetEncryptedPassword()
        {
            return EnvelopeEncryptorProvider.Get().Encrypt(Settings.SqlUserPassword.Value).WaitAndUnwrapException();
        }

        /// <summary>
        /// Subdomain is an optional value; when it holds none, the literal "local" is sent instead.
        /// </summary>
        private string GetSubdomain()
        {
            return Organisation.Subdomain.Map(s => s.Value).GetValueOrDefault("local");
        }
    }
}
