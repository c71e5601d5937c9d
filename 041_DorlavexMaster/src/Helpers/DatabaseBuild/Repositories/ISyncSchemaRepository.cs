namespace Dorlavex.Master.Helpers.DatabaseBuild.Repositories
{
    ///<summary>
    /// Defines an interface for retrieval and manipulation of schema objects in the sync database.
    ///</summary>
    public interface ISyncSchemaRepository
    {
        /// <summary>
        /// Creates and drops tables and views in the sync database.
        /// </summary>
        void CreateTable(ITableCreatorStatement select);
        void CreateView(CreateViewStatement create);
        void DropTable(string tableName);
        void DropView(string viewName);
        string GetSyncDatabaseName();
    }
}
