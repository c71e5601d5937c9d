namespace Shared.Sql.Connection
{
    /// <summary>
    /// A connection that can create and remove databases.
    /// </summary>
    public interface IDBModificationConnection
    {
        bool DatabaseExists(string databaseName);
        void DatabaseDrop(string databaseName, bool isOnline = false);
    }
}
