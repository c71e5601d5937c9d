namespace Dorlavex.Master.Databases.Edit.LiveModels
{
    /// <summary>
    /// Services that provides access to the live database models.
    /// </summary>
    public interface ILiveDatabaseService
    {
        /// <summary>
        /// Gets the specified database.
        /// </summary>
        /// <param name="databaseName">The name of the database to be retreived.</param>
        /// <returns>The specified database.</returns>
        ILiveDatabase GetDatabase(string databaseName);
    }
}
