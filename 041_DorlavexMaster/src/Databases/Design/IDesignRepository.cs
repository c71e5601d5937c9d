/*
 * Loads a database's latest design and saves a new design with a change reason, each returning a
 * Result.
 */
using Dorlavex.Master.Models.Project;
using CSharpFunctionalExtensions;

namespace Dorlavex.Master.Databases.Design
{
    public interface IDesignRepository
    {
        Result<Project> GetLatestDesign(DatabaseId databaseId);
        Result SaveDesign(DatabaseId databaseId, Project design, string changeReason);
    }
}
