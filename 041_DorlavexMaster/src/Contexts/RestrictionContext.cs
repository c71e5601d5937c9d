/*
 * Resolves the restriction in force for a user on a database, and refreshes a restriction from a
 * database's history. The lookup prefers the user's own restriction text and falls back to the
 * database's DefaultSplit setting. It then parses the result and stamps the user's sub-database
 * name onto it.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.QueryModels;
using Dorlavex.SharedModels;
using Shared.Exceptions;
using System;
using System.Linq;

namespace Dorlavex.Master.Contexts
{
    public class RestrictionContext : IRestrictionsProvider
    {
        internal RestrictionContext(IDatabaseRepository databaseRepository, IDatabaseSettingsContext databaseSettingsContext, IUserDatabaseContext userDatabaseContext, IUserContext userContext)
        {
            DatabaseRepository = databaseRepository;
            DatabaseSettingsContext = databaseSettingsContext;
            UserDatabaseContext = userDatabaseContext;
            UserContext = userContext;
        }

        private IDatabaseRepository DatabaseRepository { get; }
        private IDatabaseSettingsContext DatabaseSettingsContext { get; }
        private IUserDatabaseContext UserDatabaseContext { get; }
        private IUserContext UserContext { get; }

        public NormalizedRestriction GetRestrictionForUserAndDatabase(int userID, int databaseID)
        {
            var userDatabase = UserDatabaseContext.GetByDatabaseIDAndUserID(databaseID, userID);

            var restrictionXml = userDatabase?.RestrictionXml;

            // A missing user-database record and blank restriction text both fall through to the
            // DefaultSplit setting. If that setting is also absent, null is passed to Parse.
            if (String.IsNullOrWhiteSpace(restrictionXml))
            {
                restrictionXml = DatabaseSettingsContext.WithoutAuth_GetByDatabaseAndName(databaseID, "DefaultSplit")?.Value;
            }

            // Territory and group are supplied through a callback, so the user lookup runs only if
            // Parse invokes it.
            var normalized = NormalizedRestriction.Parse(restrictionXml, () =>
            {
                var user = UserContext.WithoutAuth_GetByID(userID);
                return (user.Territory, user.Group);
            });

            if (normalized.Value != null)
            {
                // Whenever a restriction was parsed, its sub-database name comes from the
                // user-database record, replacing whatever Parse set, and it is null when no
                // record exists.
                normalized.Value.SubDatabase = userDatabase?.SubDatabaseName;
            }

            return normalized;
        }

        public void UpdateFromDatabaseHistory(RestrictionXml restriction, int databaseID)
        {
            var database = DatabaseRepository.FindEntityByID(databaseID);
            // A missing database raises NotFoundException before any history is read.
            if (database == null)
            {
                throw new NotFoundException(typeof(Models.Database));
            }
            // Histories are ordered newest start date first before being handed to the updater
            // built around the given restriction.
            new Models.RestrictionXmlUtilities.RestrictionXmlUpdater(restriction).UpdateWithLatestHistory(database.DatabaseHistories.OrderByDescending(x => x.StartDate));
        }
    }
}
