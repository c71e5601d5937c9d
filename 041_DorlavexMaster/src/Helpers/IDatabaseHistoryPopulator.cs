using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Stream = Dorlavex.Master.Models.Project.Stream;

namespace Dorlavex.Master.Helpers
{
    /// <summary>
    /// Keeps the DatabaseHistory entries in step with the streams of a design. A removed stream has
    /// its entry expired instead of deleted. Populate rebuilds the entity models from the whole
    /// project, and firstRun marks the initial setup.
    /// </summary>
    public interface IDatabaseHistoryPopulator
    {
        /// <summary>
        /// Adds a DatabaseHistory entry to indicated a stream had been added.
        /// </summary>
        /// <param name="stream">The stream to indicate was added.</param>
        /// <param name="databaseID">The database the stream was added to.</param>
        void AddStream(Stream stream, int databaseID);

        /// <summary>
        /// Marks a DatabaseHistory entry as having expired, indicating a stream had been removed.
        /// </summary>
        /// <param name="streamID">The stream ID being removed.</param>
        /// <param name="databaseID">The database the stream was from.</param>
        void ExpireStream(int streamID, int databaseID);

        /// <summary>
        /// Populate the entity framework models with data from the updated project.
        /// </summary>
        /// <param name="project">The new DesignStream model.</param>
        /// <param name="databaseID">The database being updated.</param>
        /// <param name="firstRun">Indicates this is being setup for the first time.</param>
        void Populate(Project project, int databaseID, bool firstRun = false);
    }
}
