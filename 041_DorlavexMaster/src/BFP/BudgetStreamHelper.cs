using System;
using Dorlavex.Master.BuiltDatabase;
using Dorlavex.Master.Models.Project;
using Shared.Time;

namespace Dorlavex.Master.BFP
{
    /// <summary>
    /// Helper that is used to do streamy things with BFP budgets. Almost no validation is performed, so callers need to ensure that input is correct.
    /// </summary>
    public class BudgetStreamHelper
    {
        public BudgetStreamHelper(IClock clock)
        {
            Clock = clock;
        }

        private IClock Clock { get; }

        /// <summary>
        /// Creates a budget stream in a built database. Does not validate validity of input, ensure it is correct before calling.
        /// </summary>
        public void CreateBudgetStream(Project buildProject, Stream newStream, IBuiltDatabase buildDatabase, int budgetItemID)
        {
            // Order matters: the stream row must exist before its dimension and measure entries
            // are filled, and the item's real-time sequence starts at zero.
            buildDatabase.CreateStream(newStream);
            buildDatabase.FillStreamDimensionEntries(newStream, buildProject.Dimensions);
            buildDatabase.FillStreamMeasureEntries(newStream, buildProject.Measures);
            buildDatabase.LatestRealTimeSequence(budgetItemID).SetValue(0);
        }

        /// <summary>
        /// Deletes a budget stream in a built database. Does not validate validity of input, ensure it is correct before calling.
        /// </summary>
        public void DeleteBudgetStream(Project buildProject, Stream streamToDelete, IBuiltDatabase buildDatabase, int budgetItemID, Action deleteItemAction)
        {
            // Removes the stream from the project model first, so FinishBudgetStreamModification
            // saves the project without it. Child entries are deleted before the stream entry.
            buildProject.Streams.TryRemoveStream(streamToDelete.ID);
            buildDatabase.DeleteStreamDimensionEntries(streamToDelete);
            buildDatabase.DeleteStreamMeasureEntries(streamToDelete);
            buildDatabase.DeleteQuantaBEntries(streamToDelete);
            buildDatabase.DeleteStreamEntry(streamToDelete);
            // The item deletion is optional and runs after the stream rows are gone; the item's
            // sequence value is removed last.
            deleteItemAction?.Invoke();

            buildDatabase.LatestRealTimeSequence(budgetItemID).DeleteValue();
        }

        /// <summary>
        /// Renames a budget stream in a built database. Does not validate validity of input, ensure it is correct before calling.
        /// </summary>
        public void RenameBudgetStream(Project buildProject, Stream renamedStream, IBuiltDatabase buildDatabase)
        {
            // Name and Title are both set from Title, so the stream's name always matches its
            // displayed title after a rename.
            var stream = buildProject.Streams.GetStream(renamedStream.ID);
            stream.Name = renamedStream.Title;
            stream.Title = renamedStream.Title;
            buildDatabase.UpdateStreamName(stream);
        }

        /// <summary>
        /// Must be called in order to finish a budget stream modification.
        /// </summary>
        public void FinishBudgetStreamModification(Project buildProject, IBuiltDatabase buildDatabase)
        {
            // Persists sort order, the project version and the post-build timestamp (UTC); leaving
            // this out after create, delete or rename leaves the stored project out of step.
            buildDatabase.UpdateStreamsSortOrder(buildProject.Streams);
            buildDatabase.ProjectVersion.SetValue(buildProject);
            buildDatabase.PostBuildModifiedOn.SetValue(Clock.UtcNow.DateTime);
        }
    }
}
