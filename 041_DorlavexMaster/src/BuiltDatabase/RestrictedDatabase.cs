/*
 * Narrows one database's stream list to the streams that a user's restriction names.
 */
using Dorlavex.Database.Metadata;
using Dorlavex.SharedModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorlavex.Master.BuiltDatabase
{
    public class RestrictedDatabase : IRestrictedDatabase
    {
        public RestrictedDatabase(int id, List<Stream> allStreams, IRestrictionsProvider userRestrictionsProvider)
        {
            ID = id;
            UserRestrictionsProvider = userRestrictionsProvider ?? throw new ArgumentNullException(nameof(userRestrictionsProvider));
            AllStreams = allStreams ?? throw new ArgumentNullException(nameof(allStreams));
        }

        private List<Stream> AllStreams { get; }
        private int ID { get; }
        private IRestrictionsProvider UserRestrictionsProvider { get; }

        public List<Stream> GetStreamsForUser(int userID)
        {
            NormalizedRestriction restriction = UserRestrictionsProvider.GetRestrictionForUserAndDatabase(userID, ID);

            // No restriction, or one that lists no streams, means unrestricted, and the full list
            // is returned as the same instance, not a copy.
            if (restriction.Value == null || restriction.Value.Streams.Count == 0)
            {
                return AllStreams;
            }
            IEnumerable<string> restrictionStreamNames = restriction.Value.Streams.Select(s => s.Name);
            // Matching is by exact name and keeps the order of AllStreams: streams A, B and C with
            // a restriction naming B and D give [B], and D is ignored.
            return AllStreams.Where(s => restrictionStreamNames.Contains(s.Name)).ToList();
        }
    }
}
