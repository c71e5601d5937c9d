/*
 * Applies a RestrictionXml to the restrictions held for one pair of user and database.
 */
using Dorlavex.QueryModels;

namespace Dorlavex.Master.BuiltDatabase
{
    public interface IRestrictionsUpdater
    {
        void UpdateRestrictionsForUserAndDatabase(int userId, int databaseId, RestrictionXml restrictionXml);
    }
}
