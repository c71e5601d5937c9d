/*
 * Holds what a real-time update needs about one target database: its name, display title, finance
 * flag, the project it was built from and the streams to refresh.
 */
using Dorlavex.Master.Contexts;

namespace Dorlavex.Master.RealTime
{
    internal class PendingUpdateDatabase
    {
        public PendingUpdateDatabase(Models.Database database, Models.Project.Project project, System.Collections.Generic.IEnumerable<Models.Project.Stream> streamsToUpdate = null)
            : this(database.Name, database.Title, database.IsFinance, project, streamsToUpdate)
        {
        }

        public PendingUpdateDatabase(string name, string displayName, bool isFinance, Models.Project.Project project, System.Collections.Generic.IEnumerable<Models.Project.Stream> streamsToUpdate = null)
        {
            Name = name;
            DisplayName = displayName;
            IsFinance = isFinance;
            Project = project;
            // With no stream list passed, every stream of the project is updated; an empty list,
            // unlike null, is kept and means no streams.
            StreamsToUpdate = streamsToUpdate ?? project.Streams;
        }

        public string DisplayName { get; }
        public bool IsFinance { get; }
        public string Name { get; }
        public Models.Project.Project Project { get; }
        public System.Collections.Generic.IEnumerable<Models.Project.Stream> StreamsToUpdate { get; }
    }
}
