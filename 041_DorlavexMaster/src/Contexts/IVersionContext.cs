/*
 * Database project versions as DatabaseProjectVersion models over EFVersion entities. It covers
 * update, lookup by ID or by database and version, a paged listing per database, and the latest
 * version or project for a database. Because it extends IProjectProvider, it also answers
 * GetLatestProjectForDatabase.
 */
using Dorlavex.Master.Entities;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Shared.ContextHelpers;
using Shared.Helpers;

namespace Dorlavex.Master.Contexts
{
    public interface IVersionContext: IEntityTypeContext<DatabaseProjectVersion, EFVersion>, IProjectProvider
    {
        void Update(DatabaseProjectVersion model);

        PageResponse<DatabaseProjectVersion> GetAllForDatabase(int databaseID, PageRequest request);

        DatabaseProjectVersion GetByID(int id);

        DatabaseProjectVersion GetByVersionIDDatabaseID(int databaseID, int versionID);

        DatabaseProjectVersion GetLatestForDatabase(int databaseID);

        Project GetLatestProjectByDatabaseID(int databaseID);

        /// <summary>
        /// Returns IProject, unlike GetLatestProjectByDatabaseID, which returns the concrete
        /// Project.
        /// </summary>
        IProject GetLatestRepairedProjectByDatabaseID(int databaseID);
    }
}
