namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    /// <summary>
    /// Contains the target of the table to be created and the SQL that can be used to create it.
    /// </summary>
    public interface ITableCreatorStatement
    {
        /// <summary>
        /// Gets the target table that SQL will create.
        /// </summary>
        string TargetTable { get; }

        /// <summary>
        /// Gets the SQL that creates a table. Must start with CREATE TABLE and have TargetTable's name within it.
        /// </summary>
        string SQL { get; }
    }
}
