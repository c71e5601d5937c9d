/*
 * Creates an IRestrictedDatabase for a database given by its integer ID.
 */
namespace Dorlavex.Master.BuiltDatabase
{
    public interface IRestrictedDatabaseFactory
    {
        IRestrictedDatabase CreateFromDatabaseID(int databaseID);
    }
}
