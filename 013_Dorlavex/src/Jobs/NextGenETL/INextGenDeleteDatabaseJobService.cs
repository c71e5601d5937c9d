/*
 * Single operation that deletes a database, keyed by database ID and build ID string.
 */
namespace Dorlavex.Jobs.NextGenETL
{
    public interface INextGenDeleteDatabaseJobService
    {
        void DeleteDatabase(int databaseID, string buildId);
    }
}
