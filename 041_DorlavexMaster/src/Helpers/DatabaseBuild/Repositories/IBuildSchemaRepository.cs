using System.Data.Common;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    /// <summary>
    /// Defines a repository to aid in the build of a physical database schema.
    /// </summary>
    public interface IBuildSchemaRepository
    {
        /// <summary>
        /// Create a temporary hash table to insert into which helps about the bad plan.
        /// </summary>
        /// <param name="select">Defines the table and the SQL to execute to populate it.</param>
        void CreateTempHashTable(ITableCreatorStatement select);

        /// <summary>
        /// Turns identity insert on or off for a table. Failure is returned as a Result rather than
        /// thrown.
        /// </summary>
        Result TrySetIdentityInsertion(string tableName, bool isEnabled);

        /// <summary>
        /// Populates the temporary hash table.
        /// </summary>
        /// <param name="insertInto">The SQL to insert into the temp table.</param>
        /// <param name="parameters">The parameters for the SQL.</param>
        void PopulateTempHashTable(IInsertIntoStatement insertInto, DbParameter[] parameters);
    }
}
