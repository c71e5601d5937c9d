using Dorlavex.QueryModels;

namespace Dorlavex.Master.BuiltDatabase
{
    /// <summary>
    /// Reads and persists database and user restrictions. This has a weak link to
    /// the built databases, that is accessed when required via dynamic SQL.
    /// </summary>
    public interface IRestrictionsRepository
    {
        /// <summary>
        /// Adds the stream to the user's restriction for the database unless it is already there,
        /// so repeated calls add it once.
        /// </summary>
        void AddStreamForUserAndDatabaseIfRequired(int userId, int databaseId, string streamName);
    }
}
