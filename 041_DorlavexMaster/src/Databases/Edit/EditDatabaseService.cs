/*
 * Applies a batch of edit commands first to a database's latest stored design and then to its live
 * cube, and commits only if every step succeeds. Execute validates the request, loads the design
 * and passes it to EditDatabase. EditDatabase opens a live-database transaction and a
 * master-entities transaction together. The commands that the design stage generates are appended
 * to the original commands for the cube stage. On success FinaliseChanges stamps the live
 * database, records history and increments the version, and then both transactions commit; any
 * failure rolls both back.
 */
using System.Collections.Generic;
using System.Linq;
using CSharpFunctionalExtensions;
using Dorlavex.Master.Databases.Design;
using Dorlavex.Master.Databases.Edit.Commands;
using Dorlavex.Master.Databases.Edit.Commands.Visitors;
using Dorlavex.Master.Databases.Edit.LiveModels;
using Dorlavex.Master.Entities;
using Dorlavex.Master.Helpers;
using Dorlavex.Master.Models.Project;
using Shared.ContextHelpers;
using Shared.DateTimeProvider;
using Shared.Transactions;

namespace Dorlavex.Master.Databases.Edit
{
    public class EditDatabaseService : IEditDatabaseService
    {
        /// <summary>
        /// Depth 0 is the request's own commands, so generated levels up to depth 10 are processed
        /// and a further level fails the whole stage.
        /// </summary>
        private const int MAX_RECURSION_DEPTH = 10;

        public EditDatabaseService(
            IPreExecutionValidator preExecutionValidator,
            IDesignRepository designRepository,
            IEditDesignVisitor editDesignVisitor,
            IEditCubeVisitor editCubeVisitor,
            ILiveDatabaseService builtDatabaseService,
            IMasterEntities masterEntities,
            IDateTimeProvider dateTimeProvider,
            IDatabaseHistoryPopulator databaseHistoryPopulator)
        {
            PreExecutionValidator = preExecutionValidator;
            DesignRepository      = designRepository;
            EditDesignVisitor     = editDesignVisitor;
            EditCubeVisitor       = editCubeVisitor;
            LiveDatabaseService   = builtDatabaseService;
            MasterEntities        = masterEntities;
            DateTimeProvider      = dateTimeProvider;
            DatabaseHistoryPopulator = databaseHistoryPopulator;
        }

        private IPreExecutionValidator PreExecutionValidator { get; }

        private IDesignRepository DesignRepository { get; }

        private IEditDesignVisitor EditDesignVisitor { get; }

        private IEditCubeVisitor EditCubeVisitor { get; }

        private ILiveDatabaseService LiveDatabaseService { get; }

        private IMasterEntities MasterEntities { get; }

        private IDateTimeProvider DateTimeProvider { get; }
        
        private IDatabaseHistoryPopulator DatabaseHistoryPopulator { get; }

        public Result Execute(EditDatabaseRequest request)
        {
            // Bind stops at the first failure, so a failed validation or a missing design returns
            // before any transaction is opened.
            return PreExecutionValidator.Validate(request)
                .Bind(() => DesignRepository.GetLatestDesign(request.DatabaseId))
                .Bind(design => EditDatabase(request, design));
        }

        private Result EditDatabase(EditDatabaseRequest request, Project design)
        {
            var database = MasterEntities.EFDatabases.FindOrThrowNotFound(request.DatabaseId.Value);
            using (var liveDatabase = LiveDatabaseService.GetDatabase(database.Name))
            using (var dbTransaction = MasterEntities.DbContextConnectionWrapper.BeginTransaction())
            {
                // The live transaction starts before any edit runs, so the cube changes can be
                // committed or discarded together with the entity transaction.
                liveDatabase.StartNewTransaction();

                // FinaliseChanges runs only when both the design and cube stages succeed, and its
                // SaveChanges happens while dbTransaction is still open.
                var result = EditDesign(request, design)
                    .Bind(additionalCommands => EditCube(request, liveDatabase, additionalCommands))
                    .Tap(() => FinaliseChanges(liveDatabase, database, design));

                if (result.IsSuccess)
                {
                    // The live database commits first and the entity transaction second.
                    liveDatabase.CommitTransaction();
                    dbTransaction.Commit();
                }
                else
                {
                    liveDatabase.DisposeTransaction();
                    dbTransaction.Rollback();
                }

                return result;
            }
        }

        private Result<IEnumerable<IEditCommand>> EditDesign(EditDatabaseRequest request, Project design)
        {
            // SaveDesign gets the same design instance that was passed to the visitor context. It
            // runs only when every design command and every command generated from it succeeded.
            return AcceptCommandsWithDepthFirstRecursion(
                    request.Commands, 
                    new EditDesignVisitorContext(design), 
                    EditDesignVisitor, 
                    "Design Modification")
                .Tap(() => DesignRepository.SaveDesign(request.DatabaseId, design, "CL_DatabaseEdited"));
        }

        private Result<IEnumerable<IEditCommand>> EditCube(EditDatabaseRequest request, ILiveDatabase liveDatabase, IEnumerable<IEditCommand> additionalCommands)
        {
            return AcceptCommandsWithDepthFirstRecursion(
                request.Commands.Concat(additionalCommands), 
                new EditCubeVisitorContext(liveDatabase), 
                EditCubeVisitor, 
                "Cube Modification");
        }

        /// <summary>
        /// Each command's Accept returns follow-up commands. They are recorded, then processed at
        /// depth + 1, and whatever that recursion generated is recorded too. Example: A yields [B]
        /// and B yields [C], so the result for [A] is [B, C]. ToArray forces every command to be
        /// attempted, so failures from all commands reach ResultErrors instead of stopping at the
        /// first.
        /// </summary>
        private static Result<IEnumerable<IEditCommand>> AcceptCommandsWithDepthFirstRecursion<T>(IEnumerable<IEditCommand> commands, T context, IEditCommandVisitor<T> visitor, string errorPrefix, int recursionDepth = 0)
        {
            if (recursionDepth > MAX_RECURSION_DEPTH)
            {
                return Result.Failure<IEnumerable<IEditCommand>>("Max recursion depth for edit commands exceeded.");
            }

            var generatedCommands = new List<IEditCommand>();

            var resultErrors = ResultErrors.From(commands.Select(command => command
                .Accept(visitor, context)
                .Tap(res => generatedCommands.AddRange(res))
                .Bind(res => AcceptCommandsWithDepthFirstRecursion(res, context, visitor, errorPrefix, recursionDepth + 1))
                .Tap(res => generatedCommands.AddRange(res)))
                .ToArray());

            if (!resultErrors.IsEmpty)
            {
                // errorPrefix tells the caller which stage failed, for example "Design
                // Modification".
                return Result.Failure<IEnumerable<IEditCommand>>(resultErrors.FailureMessage(errorPrefix));
            }

            return Result.Success(generatedCommands.AsEnumerable());
        }

        private void FinaliseChanges(
            ILiveDatabase liveDatabase,
            EFDatabase database,
            Project design)
        {
            liveDatabase.SetProjectVersion(design);
            liveDatabase.SetPostBuildModifiedOn(DateTimeProvider.GetDateTimeUtcNow());
            DatabaseHistoryPopulator.Populate(design, database.ID, false);
            // The version goes up by one for each successful edit and is persisted by the
            // following SaveChanges inside the open transaction.
            database.VersionID = database.VersionID + 1;
            MasterEntities.SaveChanges();
        }
    }
}
