/*
 * Renames one budget stream in a database's master project and in its built database. Handle
 * validates the command and deserializes the master project from the latest stored version. It
 * then checks the project, the built database and the stream before changing anything. The stream
 * object is edited in place in the master project, used to rename the matching stream in the built
 * project, and saved later as part of a new system version. The built-database writes, the history
 * updates and the version save all run inside one transaction on the built database's dedicated
 * connection, which is committed at the end.
 */
using System.Collections.Generic;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Contexts.Database;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.BFP.BudgetRename.Validation;
using Dorlavex.Master.BFP.Validation;
using Shared.CQS;
using Shared.ContextHelpers;
using Newtonsoft.Json;
using Shared.Sql.Connection;
using Shared.Time;
using Shared.Validation;
using Project = Dorlavex.Master.Models.Project.Project;
using Stream = Dorlavex.Master.Models.Project.Stream;

namespace Dorlavex.Master.BFP.BudgetRename
{
    /// <summary>
    /// Handles <see cref="RenameBudgetCommand"/>
    /// </summary>
    public class RenameBudgetHandler : ICommandHandler<RenameBudgetCommand>
    {
        #region Constructor(s)
        public RenameBudgetHandler(
            IWrappedDBConnection masterConnection,
            IBuiltDatabaseService builtDatabaseService,
            IDatabaseRepository databaseRepository,
            IDatabaseProjectService databaseProjectService,
            IRenameBudgetValidator renameBudgetValidator,
            IValidationChainBuilder validationChainBuilder,
            IDatabaseHistoryPopulator databaseHistoryPopulator,
            IClock clock)
        {
            MasterConnection = masterConnection;
            BuiltDatabaseService = builtDatabaseService;
            DatabaseRepository = databaseRepository;
            DatabaseProjectService = databaseProjectService;
            RenameBudgetValidator = renameBudgetValidator;
            ValidationChainBuilder = validationChainBuilder;
            DatabaseHistoryPopulator = databaseHistoryPopulator;
            // Built here from the injected clock rather than injected, so it uses the same clock
            // instance as the handler.
            BudgetStreamHelper = new BudgetStreamHelper(clock);
            Clock = clock;
        }
        #endregion
        
        #region Private properties
        private IBuiltDatabaseService BuiltDatabaseService { get; }
        private IDatabaseRepository DatabaseRepository { get; }
        private IDatabaseHistoryPopulator DatabaseHistoryPopulator { get; }
        private IDatabaseProjectService DatabaseProjectService { get; }
        private IWrappedDBConnection MasterConnection { get; }
        private IRenameBudgetValidator RenameBudgetValidator { get; }
        private IValidationChainBuilder ValidationChainBuilder { get; }
        private BudgetStreamHelper BudgetStreamHelper { get; }
        private Shared.Time.IClock Clock { get; }
        #endregion
        
        #region Public method(s)
        public void Handle(RenameBudgetCommand command)
        {
            RenameBudgetValidator.ValidateAndThrow(command);

            var databaseEntity = DatabaseRepository.FindEntityByID(command.DatabaseID);
            // A database with no latest version yields a null project, and ValidateAgainstProject
            // runs its project check before anything reads project.Streams.
            var project = databaseEntity.LatestVersion == null
                ? null
                : JsonConvert.DeserializeObject<Project>(databaseEntity.LatestVersion.Project);

            ValidateAgainstProject(command, databaseEntity, project);

            var stream = project.Streams.GetStream(command.BudgetID);
            var oldName = stream.Title;
            // Compares against Title, although both Name and Title are overwritten below. An
            // unchanged title returns early with no transaction, no history change and no saved
            // version.
            if (command.Name == oldName) return;

            // Mutates the stream inside the master project, so the project passed to
            // SaveSystemVersion below already carries the new name.
            UpdateStreamNameAndTitle(stream, command.Name!);
            using (var builtDb = BuiltDatabaseService.GetBuiltDatabase(databaseEntity.Name))
            {
                // Every write from here up to CommitTransaction belongs to this transaction, and
                // an exception before the commit leaves it uncommitted.
                builtDb.DedicatedDBConnection.StartNewTransaction();
                var builtProject = builtDb.ProjectVersion.GetValue();
                BudgetStreamHelper.RenameBudgetStream(builtProject, stream, builtDb);
                // Read after the rename, so the history entry added below holds the new name, not
                // the old one.
                var renamedStream = builtProject.Streams.GetStream(command.BudgetID);
                builtDb.ProjectVersion.SetValue(builtProject);
                builtDb.PostBuildModifiedOn.SetValue(Clock.UtcNow.DateTime);
                // Expire comes before add: the stream's current history entry is closed, then an
                // entry for the renamed stream is added under the same database.
                DatabaseHistoryPopulator.ExpireStream(command.BudgetID, command.DatabaseID);
                DatabaseHistoryPopulator.AddStream(renamedStream, command.DatabaseID);

                // Change-log arguments are ordered new name, old name, new name, e.g. renaming
                // Plan A to Plan B passes [Plan B, Plan A, Plan B].
                DatabaseProjectService.SaveSystemVersion(
                    command.DatabaseID,
                    project,
                    "CL_BudgetStreamTitle",
                    new List<object?>() { command.Name, oldName, command.Name },
                    command.RenamingUserID, command.RenamingUserName
                );
                builtDb.DedicatedDBConnection.CommitTransaction(false);
            }
        }
        #endregion

        #region Private method(s)
        private void UpdateStreamNameAndTitle(Stream stream, string name)
        {
            stream.Name = name;
            stream.Title = name;
        }

        /// <summary>
        /// Runs two validation chains with a stream lookup between them. The first chain holds the
        /// project-existence and built-database checks, and a missing stream then throws
        /// NotFoundException for Budget. The second requires BFP metadata on the stream and checks
        /// the new name against the project, the finance flag and the budget ID. The name check is
        /// added with With rather than WithCritical.
        /// </summary>
        private void ValidateAgainstProject(RenameBudgetCommand command, EFDatabase database, Project masterProject)
        {
            ValidationChainBuilder.StartNew()
                .WithCritical(new Dorlavex.Master.BFP.Validation.ProjectExistenceValidation(command.DatabaseID, masterProject))
                .WithCritical(new BuiltDatabaseExistsAndAvailableValidation(MasterConnection, database.Name))
                .Build().ValidateAndThrow();

            var stream = masterProject.Streams.GetStream(command.BudgetID);
            if (stream == null)
                throw new Shared.Exceptions.NotFoundException(typeof(Dorlavex.Master.BFP.Models.Budget));

            ValidationChainBuilder.StartNew()
                .WithCritical(new BudgetStreamValidation(stream))
                .With(new BudgetNameValidation(command.Name!, masterProject, database.IsFinance, command.BudgetID))
                .Build().ValidateAndThrow();
        }
        #endregion
    }
}
