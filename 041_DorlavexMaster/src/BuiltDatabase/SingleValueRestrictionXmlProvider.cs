/*
 * Serves one fixed restriction, normalized once in the constructor, as the answer for every user
 * and database pair. The user and database IDs passed in are not consulted.
 */
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;

namespace Dorlavex.Master.BuiltDatabase
{
    public class SingleValueRestrictionXmlProvider : IRestrictionsProvider
    {
        public SingleValueRestrictionXmlProvider(RestrictionXml restrictionXml)
        {
            RestrictionXml = new NormalizedRestriction(restrictionXml);
        }

        private NormalizedRestriction RestrictionXml { get; }

        public NormalizedRestriction GetRestrictionForUserAndDatabase(int unusedUserID, int unusedDatabaseID)
        {
            return RestrictionXml;
        }

        public void UpdateFromDatabaseHistory(RestrictionXml restriction, int databaseID)
        {
        }
    }
}
