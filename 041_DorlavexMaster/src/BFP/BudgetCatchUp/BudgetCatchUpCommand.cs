/*
 * Brings the budget streams of a built database into line with the latest master project version
 * for the same database. Budget streams are those with BfpMetadata, and they are matched by ID.
 * The handler works out which to create, delete and rename, and returns at once if there are none.
 * Otherwise it applies all changes through BudgetStreamHelper inside one transaction on the built
 * database's dedicated connection, commits, and copies the resulting streams onto the command's
 * BuildProject.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models.Project;
using Shared.CQS;
using Dorlavex.Master.Contexts.Item;
using Shared.Time;

namespace Dorlavex.Master.BFP.BudgetCatchUp
{
    /// <summary>
    /// BuildProject is read for the comparison and then overwritten with the updated streams once
    /// the catch-up commits.
    /// </summary>
    internal class BudgetCatchUpCommand : IHasBudgetIDAndDatabaseID
    {
        public int BudgetID { get; set; }
        public string BuildDatabaseName { get; set; }
        public IProject BuildProject { get; set; }
        public int DatabaseID { get; set; }
    }

    internal class BudgetCatchUpHandler : ICommandHandler<BudgetCatchUpCommand>
    {
        public BudgetCatchUpHandler(IBuiltDatabaseService builtDatabaseService, IVersionContext versionContext, IItemContext itemContext, IClock clock)
        {
            BuiltDatabaseService = builtDatabaseService;
            VersionContext = versionContext;
            ItemContext = itemContext;
            // The helper is built here from the clock, so each handler instance owns its own
            // helper.
            BudgetStreamHelper = new BudgetStreamHelper(clock);
        }

        private IBuiltDatabaseService BuiltDatabaseService { get; }
        private IVersionContext VersionContext { get; }
        private IItemContext ItemContext { get; }
        private BudgetStreamHelper BudgetStreamHelper { get; }

        public void Handle(BudgetCatchUpCommand command)
        {
            var masterProject = VersionContext.GetLatestProjectForDatabase(command.DatabaseID);
            var budgetStreamsToCreate = GetBudgetStreamsInMasterNotInBuild(masterProject, command.BuildProject);
            var budgetStreamsToDelete = GetBudgetStreamsInBuildNotInMaster(masterProject, command.BuildProject);
            var budgetStreamsToRename = GetBudgetStreamsThatHaveBeenRenamed(masterProject, command.BuildProject);

            // The early return skips opening the built database and starting a transaction when
            // the two projects already agree.
            if (!budgetStreamsToCreate.Any() && !budgetStreamsToDelete.Any() && !budgetStreamsToRename.Any())
            {
                return;
            }

            using (var builtDatabase = BuiltDatabaseService.GetBuiltDatabase(command.BuildDatabaseName))
            {
                // Changes are applied to the project loaded from the built database.
                // command.BuildProject is only used for the comparison until its streams are
                // replaced at the end.
                var project = builtDatabase.ProjectVersion.GetValue();
                // The transaction opens before the first change and commits only after
                // FinishBudgetStreamModification, so creations, deletions and renames from this
                // pass are committed together.
                builtDatabase.DedicatedDBConnection.StartNewTransaction();

                foreach (var stream in budgetStreamsToCreate)
                {
                    // Passing the master stream's ID gives the new build stream the same ID, which
                    // is the key every comparison in this class matches on.
                    var newStream = project.Streams.AddAndGetNewStream(stream.Name, stream.IsBalance, stream.IsStatistical, isLocked: false, stream, stream.ID);
                    // Single throws unless the new stream has exactly one data item. That item's
                    // id is what the helper links the budget stream to.
                    var itemID = newStream.DataItems.Single().id;

                    BudgetStreamHelper.CreateBudgetStream(project, newStream, builtDatabase, itemID);
                }

                foreach (var stream in budgetStreamsToDelete)
                {
                    var itemID = stream.DataItems.Single().id;
                    // Deleting the underlying item is wrapped in a delegate so that
                    // BudgetStreamHelper controls when it runs.
                    Action deleteUnderlyingItemAction = () => { ItemContext.Delete(itemID, true); };

                    BudgetStreamHelper.DeleteBudgetStream(project, stream, builtDatabase, itemID, deleteUnderlyingItemAction);
                }

                foreach (var stream in budgetStreamsToRename)
                {
                    BudgetStreamHelper.RenameBudgetStream(project, stream, builtDatabase);
                }

                BudgetStreamHelper.FinishBudgetStreamModification(project, builtDatabase);
                builtDatabase.DedicatedDBConnection.CommitTransaction();

                // Copying the committed streams back keeps the caller's BuildProject consistent
                // with the built database for later steps.
                command.BuildProject.Streams = project.Streams;
            }
        }
        /// <summary>
        /// Example: build budget stream IDs {1,2,3} against master {2,3,4} give {1} here, and the
        /// next method gives {4}.
        /// </summary>
        private static List<Stream> GetBudgetStreamsInBuildNotInMaster(IProject masterProject, IProject buildProject)
        {
            var buildStreams = buildProject.Streams.Where(s => s.BfpMetadata != null);
            // masterStreamIDs is a deferred query, so it is evaluated again for each build stream
            // checked by Contains.
            var masterStreamIDs = masterProject.Streams.Where(s => s.BfpMetadata != null).Select(s => s.ID);

            return buildStreams.Where(s => !masterStreamIDs.Contains(s.ID)).ToList();
        }

        private static List<Stream> GetBudgetStreamsInMasterNotInBuild(IProject masterProject, IProject buildProject)
        {
            var masterStreams = masterProject.Streams.Where(s => s.BfpMetadata != null);
            var buildStreamIDs = buildProject.Streams.Where(s => s.BfpMetadata != null).Select(s => s.ID);

            return masterStreams.Where(s => !buildStreamIDs.Contains(s.ID)).ToList();
        }

        /// <summary>
        /// Returns the master version of each budget stream whose Title differs between master and
        /// build for the same ID. Streams present on only one side are left to the create and
        /// delete lists.
        /// </summary>
        private static List<Stream> GetBudgetStreamsThatHaveBeenRenamed(IProject masterProject, IProject buildProject)
        {
            var buildBudgetStreams = buildProject.Streams.Where(s => s.BfpMetadata != null);
            var masterBudgetStreams = masterProject.Streams.Where(s => s.BfpMetadata != null);

            var renamedBudgetStreams = new List<Stream>();

            foreach (var buildStream in buildBudgetStreams)
            {
                // SingleOrDefault throws if master holds two budget streams with the same ID, and
                // gives null when the ID is absent, which skips that stream.
                var masterStream = masterBudgetStreams.SingleOrDefault(ms => ms.ID == buildStream.ID);

                if (masterStream != null && buildStream.Title != masterStream.Title)
                {
                    renamedBudgetStreams.Add(masterStream);
                }
            }

            return renamedBudgetStreams;
        }
    }
}
