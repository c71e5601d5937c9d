/*
 * Looks up a built database handle by name; the handle is IDisposable, so the caller disposes it.
 */
namespace Dorlavex.Master.BuiltDatabase
{
    public interface IBuiltDatabaseService
    {
        IBuiltDatabase GetBuiltDatabase(string databaseName);
    }
}
