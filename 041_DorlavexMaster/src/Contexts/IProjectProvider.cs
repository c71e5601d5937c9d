/*
 * Returns the latest IProject recorded for a database ID; IVersionContext inherits this contract.
 */
using Dorlavex.Master.Models.Project;

namespace Dorlavex.Master.Contexts
{
    public interface IProjectProvider
    {
        IProject GetLatestProjectForDatabase(int databaseID);
    }
}
