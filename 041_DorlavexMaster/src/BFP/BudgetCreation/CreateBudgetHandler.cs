/*
 * Creates a budget as a new stream. It loads the database's latest project, fills in the budget's
 * missing IDs and names, validates the budget, and then adds a stream under one ID to both the
 * master project and the built database's project. Inside a built-database transaction it syncs
 * the budget's source and item, maps that item into both projects, saves the built project, and
 * stores a new master system version. It then records history and user restrictions and commits. A
 * failure there deletes the sync item if it has an ID, then rethrows the original exception.
 */
using Newtonsoft.Json;
using NLog;
using Dorlavex.Master.BFP.BudgetCreation.Validation;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.BFP.Models.Validators;
using Dorlavex.Master.BFP.Validation;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Contexts.Item;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models.Project;
using Dorlavex.SharedModels.CustomActions;
using Shared.CQS;
using Shared.Sql.Connection;
using Shared.Time;
using Shared.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.BFP.BudgetCreation
{
    public class CreateBudgetHandler : ICommandHandler<CreateBudgetCommand>
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public CreateBudgetHandler(
            IWrappedDBConnection masterConnection,
            IBuiltDatabaseService builtDatabaseService,
            IDatabaseRepository databaseRepository,
            IDatabaseProjectService databaseProjectService,
            ISyncAPI syncAPI,
            IItemContext itemContext,
            IInboundBudgetValidator budgetModelValidator,
            IValidationChainBuilder validationChainBuilder,
            IDatabaseHistoryPopulator databaseHistoryPopulator,
            IRestrictionsRepository restrictionsRepository,
            IBudgetSyncItemProjectMapper budgetSyncItemProjectMapper,
            IBudgetSyncItemFactory budgetSyncItemFactory,
            IClock clock)
        {
            MasterConnection = masterConnection;
            BuiltDatabaseService = builtDatabaseService;
            DatabaseRepository = databaseRepository;
            DatabaseProjectService = databaseProjectService;
            SyncAPI = syncAPI;
            ItemContext = itemContext;
            BudgetModelValidator = budgetModelValidator;
            ValidationChainBuilder = validationChainBuilder;
            DatabaseHistoryPopulator = databaseHistoryPopulator;
            RestrictionsRepository = restrictionsRepository;
            BudgetStreamHelper = new BudgetStreamHelper(clock);
            BudgetSyncItemProjectMapper = budgetSyncItemProjectMapper;
            BudgetSyncItemFactory = budgetSyncItemFactory;
        }

        private IInboundBudgetValidator BudgetModelValidator { get; }
        private IBuiltDatabaseService BuiltDatabaseService { get; }
        private IDatabaseHistoryPopulator DatabaseHistoryPopulator { get; }
        private IRestrictionsRepository RestrictionsRepository { get;}
        private IDatabaseProjectService DatabaseProjectService { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IItemContext ItemContext { get; }
        private IWrappedDBConnection MasterConnection { get; }
        private ISyncAPI SyncAPI { get; }
        private IValidationChainBuilder ValidationChainBuilder { get; }
        private IBudgetSyncItemProjectMapper BudgetSyncItemProjectMapper { get; }
        private IBudgetSyncItemFactory BudgetSyncItemFactory { get; }
        private BudgetStreamHelper BudgetStreamHelper { get; }

        public void Handle(CreateBudgetCommand command)
        {
            var budget = command.Budget;
            var database = DatabaseRepository.GetEntityByID(budget.DatabaseID);
            // A database with no latest version gives a null project, and
            // ProjectExistenceValidation receives that null below.
            var latestProject = database.LatestVersion == null ? null : JsonConvert.DeserializeObject<Project>(database.LatestVersion.Project);
            // Runs before any validation, so the validators see the budget as this call leaves it.
            budget.PopulateMissingGlobalIdsAndNames(latestProject);
            BudgetModelValidator.ValidateAndThrow(budget);
            // WithCritical wraps the project and built-database existence checks, and With wraps
            // the rest; ValidateAndThrow throws before any project or sync change is made.
            ValidationChainBuilder.StartNew()
                .WithCritical(new ProjectExistenceValidation(budget.DatabaseID, latestProject))
                .WithCritical(new BuiltDatabaseExistsAndAvailableValidation(MasterConnection, database.Name))
                .With(new BudgetNameValidation(budget.Name, latestProject, database.IsFinance))
                .With(new BudgetDimensionsValidation(budget, latestProject))
                .With(new BudgetMeasuresValidation(budget, latestProject))
                .With(new BudgetPeriodTypeValidation(budget, latestProject))
                .Build()
                .ValidateAndThrow();
            // The master stream is added with ID -1 because the real ID is drawn only once the
            // built project is open; it receives that ID further down.
            var streamIDBeforeWeKnowWeAreCreatingOne = -1;
            var masterStream = CreateProjectStream(latestProject, budget, streamIDBeforeWeKnowWeAreCreatingOne);
            // Built outside the try so the catch block can reach it for cleanup.
            var budgetSyncItem = BudgetSyncItemFactory.CreateFromBudget(budget);
            try
            {
                using (var builtDatabase = BuiltDatabaseService.GetBuiltDatabase(database.Name))
                {
                    builtDatabase.DedicatedDBConnection.StartNewTransaction();
                    Project builtProject = builtDatabase.ProjectVersion.GetValue();
                    // The new ID must be unused in both projects, so the existing IDs of each are
                    // merged before drawing.
                    int streamID = GenerateBudgetStreamID(latestProject.Streams.Select(stream => stream.ID).Union(builtProject.Streams.Select(stream => stream.ID)));
                    var builtStream = CreateProjectStream(builtProject, budget, streamID);
                    // The master stream, the built stream and the budget all end up sharing the
                    // drawn ID.
                    masterStream.ID = streamID;
                    budget.ID = streamID;
                    //Create sync source and item and sync data
                    budgetSyncItem.Create(SyncAPI, ItemContext);
                    //Map project's dimensions, measures and stream to sync data
                    BudgetSyncItemProjectMapper.MapItem(latestProject, budgetSyncItem, budget.Name);
                    // Both projects get the same data item. Mapping needs the ItemID set by Create
                    // and the streams added above under budget.Name.
                    BudgetSyncItemProjectMapper.MapItem(builtProject, budgetSyncItem, budget.Name);
                    //Save project changes and complete budget stream modification
                    BudgetStreamHelper.CreateBudgetStream(builtProject, builtStream, builtDatabase, budgetSyncItem.ItemID.Value);
                    BudgetStreamHelper.FinishBudgetStreamModification(builtProject, builtDatabase);
                    // The master project is saved as a new system version, with a change key and
                    // the new stream's title as its argument.
                    DatabaseProjectService.SaveSystemVersion(database.ID, latestProject, "CL_BudgetStreamAdded",
                        new List<object> { masterStream.Title }, command.CreatingUserID, command.CreatingUserName);
                    DatabaseHistoryPopulator.AddStream(masterStream, database.ID);

                    // CreatingUserID must be set here, since .Value throws
                    // InvalidOperationException when it is null.
                    RestrictionsRepository.AddStreamForUserAndDatabaseIfRequired(command.CreatingUserID.Value, command.DatabaseID, command.Budget.Name);

                    builtDatabase.DedicatedDBConnection.CommitTransaction(false);
                }
            }
            catch (Exception)
            {
                //Cleanup sync source and item if project push and save fails;
                try
                {
                    // The sync item is removed only if an ItemID is known; a new budget that fails
                    // before Create leaves nothing to delete.
                    budgetSyncItem.DeleteIfCreated(SyncAPI);
                }
                catch (Exception ex)
                {
                    // Cleanup errors are only logged, so the exception rethrown is the original
                    // one, with its stack trace.
                    Logger.Warn(ex);
                }
                throw;
            }
        }

        private Stream CreateProjectStream(Project project, Budget budget, int streamID)
        {
            // Adds the stream with the budget's name, balance and statistical flags and the given
            // ID; PeriodType.Value throws if the budget has no period type.
            var stream = project.Streams.AddAndGetNewStream(budget.Name, budget.IsBalance, budget.IsStatistical, true, null, streamID);
            stream.BfpMetadata = new BfpMetadata
            {
                PeriodType = budget.PeriodType.Value,
                CustomPeriodTypeName = budget.CustomPeriodTypeName
            };
            return stream;
        }

        private int GenerateBudgetStreamID(IEnumerable<int> existingStreamIDs)
        {
            int nextStreamID;
            do
            {
                // Draws from the BfpBudgetStreamID sequence until a value is in neither project.
                // For example, if it returns 12 and stream 12 already exists, 12 is skipped and
                // the next value is drawn. Skipped values are still consumed from the sequence.
                nextStreamID = MasterConnection.Integer("select next value for [dbo].[BfpBudgetStreamID]");
            } while (existingStreamIDs.Contains(nextStreamID));
            return nextStreamID;
        }
    }
}
