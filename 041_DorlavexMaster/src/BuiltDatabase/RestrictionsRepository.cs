/*
 * Adds one stream name to a user's restriction on a database when that name is not yet listed. It
 * reads the stored restriction XML and writes the changed restriction back through the
 * restrictions updater.
 */
using Dorlavex.Master.Contexts;
using Dorlavex.Master.Models;
using Dorlavex.Master.Models.Project;
using Dorlavex.QueryModels;
using System;
using System.Linq;

namespace Dorlavex.Master.BuiltDatabase
{
    internal class RestrictionsRepository : IRestrictionsRepository
    {
        private readonly IUserDatabaseContext _userDatabaseContext;
        private readonly IRestrictionsUpdater _restrictionsUpdater;

        public RestrictionsRepository(IUserDatabaseContext userDatabaseContext, IRestrictionsUpdater restrictionsUpdater)
        {
            _userDatabaseContext = userDatabaseContext
                ?? throw new ArgumentNullException(nameof(userDatabaseContext));

            _restrictionsUpdater = restrictionsUpdater
                ?? throw new ArgumentNullException(nameof(restrictionsUpdater));
        }

        public void AddStreamForUserAndDatabaseIfRequired(int userId, int databaseId, string streamName)
        {
            var restrictionXmlOfUserDatabase = RestrictionXml
                                            .FromXml(_userDatabaseContext
                                            .GetByDatabaseIDAndUserID(databaseId, userId).RestrictionXml
                                            )
                                            ;

            // Nothing is written when parsing gives null or when a stream with exactly this name
            // is already present, so repeating a call with the same name has no further effect.
            if (restrictionXmlOfUserDatabase != null && !restrictionXmlOfUserDatabase.Streams.Any(rs => rs.Name == streamName))
            {
                restrictionXmlOfUserDatabase.Streams.Add(new RestrictionXml.ListItem(streamName));
                // The updater looks the row up again by the same IDs and replaces its whole
                // restriction XML with this object's serialized form.
                _restrictionsUpdater.UpdateRestrictionsForUserAndDatabase(userId, databaseId, restrictionXmlOfUserDatabase);
            }
        }

    }
}
