namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    /// <summary>
    /// Contains the SQL of the insert into statement.
    /// </summary>
    public interface IInsertIntoStatement
    {
        /// <summary>
        /// Gets the SQL that inserts records into a table. Must start with INSERT INTO.
        /// </summary>
        string SQL { get; }
    }
}
