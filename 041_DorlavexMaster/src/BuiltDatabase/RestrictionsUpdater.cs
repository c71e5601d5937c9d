/*
 * Saves a restriction onto the user-database row found by database and user ID. It replaces the
 * row's stored XML with restrictionXml.ToString() and passes the row to the context's Update.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.QueryModels;
using System;

namespace Dorlavex.Master.BuiltDatabase
{
    internal class RestrictionsUpdater : IRestrictionsUpdater
    {
        private readonly IUserDatabaseContext _userDatabaseContext;

        public RestrictionsUpdater(IUserDatabaseContext userDatabaseContext)
        {
            _userDatabaseContext = userDatabaseContext
                ?? throw new ArgumentNullException(nameof(userDatabaseContext));
        }

        public void UpdateRestrictionsForUserAndDatabase(int userId, int databaseId, RestrictionXml restrictionXml)
        {
            var userDatabase = _userDatabaseContext.GetByDatabaseIDAndUserID(databaseId, userId);
            // The previous XML is overwritten, not merged, so callers must pass the complete
            // restriction.
            userDatabase.RestrictionXml = restrictionXml.ToString();
            _userDatabaseContext.Update(userDatabase);
        }
    }
}
