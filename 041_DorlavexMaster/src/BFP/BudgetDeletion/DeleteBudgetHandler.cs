/*
 * Deletes a budget's stream from both the master project and the built database's project. It
 * loads the budget and throws NotFoundException if there is none, then removes the budget's stream
 * from the deserialized master project. Inside a built-database transaction it deletes the built
 * stream, saves the built project, stores a master system version, expires the stream in history,
 * and commits.
 */
using Newtonsoft.Json;
using Dorlavex.Master.BFP.BudgetCreation;
using Dorlavex.Master.BFP.BudgetRetrieval;
using Dorlavex.Master.BFP.Models;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models.Project;
using Dorlavex.SharedModels.CustomActions;
using Shared.CQS;
using Shared.Exceptions;
using Shared.Time;

namespace Dorlavex.Master.BFP.BudgetDeletion
{
    public class DeleteBudgetHandler : ICommandHandler<DeleteBudgetCommand>
    {
        public DeleteBudgetHandler(
            IBuiltDatabaseService builtDatabaseService,
            IDatabaseRepository databaseRepository,
            IDatabaseProjectService databaseProjectService,
            ISyncAPI syncAPI,
            IQueryHandler<GetBudgetQuery, Budget> getBudgetHandler,
            IDatabaseHistoryPopulator databaseHistoryPopulator,
            IBudgetSyncItemFactory budgetSyncItemFactory,
            IClock clock)
        {
            BuiltDatabaseService = builtDatabaseService;
            DatabaseRepository = databaseRepository;
            DatabaseProjectService = databaseProjectService;
            SyncAPI = syncAPI;
            GetBudget = getBudgetHandler;
            DatabaseHistoryPopulator = databaseHistoryPopulator;
            BudgetStreamHelper = new BudgetStreamHelper(clock);
            BudgetSyncItemFactory = budgetSyncItemFactory;
        }

        private IBuiltDatabaseService BuiltDatabaseService { get; }
        private IDatabaseHistoryPopulator DatabaseHistoryPopulator { get; }
        private IDatabaseProjectService DatabaseProjectService { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IQueryHandler<GetBudgetQuery, Budget> GetBudget { get; }
        private ISyncAPI SyncAPI { get; }
        private IBudgetSyncItemFactory BudgetSyncItemFactory { get; }
        private BudgetStreamHelper BudgetStreamHelper { get; }
        public void Handle(DeleteBudgetCommand command)
        {
            var budgetID = command.BudgetID;
            var databaseID = command.DatabaseID;
            var database = DatabaseRepository.GetEntityByID(databaseID);
            var budget = GetBudget.Handle(new GetBudgetQuery(databaseID, budgetID)) ?? throw new NotFoundException(typeof(Budget));
            // LatestVersion must exist here. The stream is removed from this copy, which is later
            // saved as the new version.
            var masterProject = JsonConvert.DeserializeObject<Project>(database.LatestVersion.Project);
            RemoveBudgetStream(masterProject, budget);
            // The sync item is built from the loaded budget, so its ItemID comes from the budget
            // and Create is never called; ItemID.Value below throws if the budget has none.
            var budgetSyncItem = BudgetSyncItemFactory.CreateFromBudget(budget);
            using (var builtDatabase = BuiltDatabaseService.GetBuiltDatabase(database.Name))
            {
                builtDatabase.DedicatedDBConnection.StartNewTransaction();
                var builtProject = builtDatabase.ProjectVersion.GetValue();
                // The built stream is looked up by the command's budget ID, while the master
                // removal above uses budget.ID.
                var builtStream = builtProject.Streams.GetStream(budgetID);
                // While the database status is "Building", the helper receives null instead of the
                // callback that deletes the sync item.
                var deleteBudgetSyncSourceDataAction = database.Status != "Building"
                    ? new System.Action(() => budgetSyncItem.DeleteIfCreated(SyncAPI))
                    : null;
                BudgetStreamHelper.DeleteBudgetStream(builtProject, builtStream, builtDatabase, budgetSyncItem.ItemID.Value, deleteBudgetSyncSourceDataAction);
                BudgetStreamHelper.FinishBudgetStreamModification(builtProject, builtDatabase);
                // The version entry uses the built stream's title, since the master copy no longer
                // holds the stream.
                DatabaseProjectService.SaveSystemVersion(database.ID, masterProject, "CL_BudgetStreamDeleted",
                    new System.Collections.Generic.List<object> { builtStream.Title }, command.DeletingUserID, command.DeletingUserName);
                DatabaseHistoryPopulator.ExpireStream(budgetID, database.ID);
                // Nothing is committed if an earlier step throws, and with no catch block here the
                // exception propagates unchanged.
                builtDatabase.DedicatedDBConnection.CommitTransaction(false);
            }
        }

        private static void RemoveBudgetStream(Project masterProject, Budget budget)
        {
            masterProject.Streams.TryRemoveStream(budget.ID.Value);
        }
    }
}
