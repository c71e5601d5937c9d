/*
 * Prepares the financial-statement structures for a build. It first adds a cash flow stream to the
 * project and, unless the database features exclude it, a "Trial Balance" stream under "Balance
 * Sheet". Then, for each statement, it makes sure the child of the statement's top-level account
 * dimension exists and runs the account mappings against the build connection. The streams are
 * added before the per-statement loop, so the mappings run against a project that already holds
 * them. TryAddTrialBalanceStream is static and internal, so other code can call it without
 * creating a step.
 */
using Dorlavex.ETL;
using Dorlavex.Master.Constants;
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;
using Dorlavex.Master.Models.Project;
using Shared.Sql.Connection;
using System;
using System.Linq;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{

    internal class FinanceStep : AbstractBuildStep
    {
        #region Public Constructors

        public FinanceStep(IDatabaseBuilder databaseBuilder, IBuildLogger? logs = null, Action? checkAndThrowToCancel = null)
            : base(databaseBuilder, logs, checkAndThrowToCancel)
        {
        }

        #endregion Public Constructors

        #region Protected Methods

        protected override void ExecuteStepImplementation()
        {
            var databaseBuilder = DatabaseBuilder;

            new Steps.FinancialStatements.AddCashFlowStream().Handle(new()
            {
                Project = databaseBuilder.Project,
                FinancialStatementsLicence = databaseBuilder.FinancialStatementsLicence
            });

            // The trial balance stream is only attempted when the database features do not exclude
            // it.
            if (!databaseBuilder.DatabaseFeatures.EtlExcludeTrialBalance)
            {
                TryAddTrialBalanceStream(databaseBuilder.Project);
            }

            // Every statement's mapping step receives this same build connection.
            var wrappedConnection = databaseBuilder.BuildDbConnection;

            // Each statement gets its own sync source, built from its DatabaseID, and its own item
            // name, built from its ID, so the mappings of different statements are tracked apart.
            foreach (var statement in databaseBuilder.Statements)
            {
                new Steps.FinancialStatements.EnsureChildDimensionOfAccountExists().Handle(new()
                {
                    DimensionName = statement.TopLevelDimension,
                    DimensionGlobalId = statement.TopLevelDimensionGlobalID,
                    Project = databaseBuilder.Project,
                });

                new Steps.FinancialStatements.PerformAccountMappings().Handle(new()
                {
                    ItemContext = databaseBuilder.SyncItemContext,
                    Logger = DefaultLogs,
                    SyncItemSource = Contexts.FinancialStatements.AccountMappingSyncDetails.GetAccountMappingSyncSourceName(statement.DatabaseID),
                    SyncItemName = Contexts.FinancialStatements.AccountMappingSyncDetails.GetAccountMappingSyncSourceItemName(statement.ID),
                    Project = databaseBuilder.Project,
                    TopLevelDimension = statement.TopLevelDimension,
                    StatementName = statement.Name,
                    BuildDatabaseConnection = wrappedConnection,
                });
            }
        }

        /// <summary>
        /// The lookup is by title, so calling this again after a trial balance stream exists
        /// returns early and adds no duplicate. It also returns without change when there is no
        /// "Balance Sheet" stream to act as the parent.
        /// </summary>
        internal static void TryAddTrialBalanceStream(IProject project)
        {
            if (project.Streams.Any(x => x.Title == "Trial Balance"))
            {
                return;
            }

            var parentStream = project.Streams.FirstOrDefault(x => x.Title == "Balance Sheet");

            if (parentStream is null)
            {
                return;
            }

            var trialBalanceStream = project.Streams.AddAndGetNewStream(
                "Trial Balance",
                false, false, false,
                parentStream,
                -2,
                false);

            // The new stream starts with an empty DataItems collection, so it holds no data items
            // of its own.
            trialBalanceStream.DataItems = [];
        }

        #endregion Protected Methods
    }
}
