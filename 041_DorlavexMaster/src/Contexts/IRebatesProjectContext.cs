/*
 * Reports whether a project exists whose source is the given database ID.
 */
namespace Dorlavex.Master.Contexts
{
    public interface IRebatesProjectContext
    {
        bool GetProjectExistsForSourceDatabase(int databaseId);
    }
}
