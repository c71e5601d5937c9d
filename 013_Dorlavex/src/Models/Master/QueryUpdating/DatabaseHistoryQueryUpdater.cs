/*
 * Adapts the query context to the IQueryUpdater interface, so a caller holding only that interface
 * can update a query from one database's history, identified by its ID.
 */
namespace Dorlavex.Models.Master.QueryUpdating
{
    using Dorlavex.Master.Contexts;
    using Dorlavex.QueryModels;

    public class DatabaseHistoryQueryUpdater : IQueryUpdater
    {
        public DatabaseHistoryQueryUpdater(QueryContext queryContext)
        {
            QueryContext = queryContext;
        }

        private QueryContext QueryContext { get; }

        public void UpdateQuery(QueryXml query, int databaseID)
        {
            QueryContext.UpdateFromDatabaseHistory(query, databaseID);
        }
    }
}
