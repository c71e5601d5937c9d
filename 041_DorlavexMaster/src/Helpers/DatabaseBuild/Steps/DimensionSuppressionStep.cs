/*
 * Marks each dimension with two or fewer entities as suppressed, both on the in-memory dimension
 * and in the Branch row whose ID is the dimension's BuildID. One info entry is logged per
 * suppressed dimension.
 */
using Dorlavex.Master.Helpers.DatabaseBuild.Logging;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Steps
{
    internal class DimensionSuppressionStep : IDimensionSuppressionStep
    {
        private readonly IBuildLogger Logger;
        private readonly IDatabaseBuilder DatabaseBuilder;

        public DimensionSuppressionStep(IDatabaseBuilder databaseBuilder, IBuildLogger logger)
        {
            DatabaseBuilder = databaseBuilder;
            Logger = logger;
        }

        public void Execute()
        {
            foreach (var dimension in DatabaseBuilder.Project.Dimensions)
            {
                // Counts 0, 1 and 2 are suppressed and 3 or more are kept. An entity table holding
                // only its placeholder row counts 1, so it is suppressed. EntityCount must be
                // filled in before this runs, as DimensionsStep does.
                if (!(dimension.EntityCount > 2))
                {
                    dimension.IsSuppressed = true;

                    Logger.Log(new LogEntry("INFO", "Dimension", string.Format("'{0}' with {1} entities is being suppressed.", dimension.Title, dimension.EntityCount)));
                    // Only the BuildID varies here; the table name is always Branch.
                    DatabaseBuilder.BuildDbConnection.ExecuteSqlCommand(string.Format("UPDATE [dbo].[{0}] SET [IsSuppressed] = 1 WHERE [ID] = {1}", "Branch", dimension.BuildID));
                }
            }
        }
    }
}
