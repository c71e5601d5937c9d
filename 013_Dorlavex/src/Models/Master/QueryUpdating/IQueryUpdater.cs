/*
 * Applies an update to a QueryXml for a given database ID.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Models.Master.QueryUpdating
{
    public interface IQueryUpdater
    {
        void UpdateQuery(QueryXml query, int databaseID);
    }
}
