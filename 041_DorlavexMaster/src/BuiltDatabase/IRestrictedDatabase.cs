/*
 * Returns the streams for one user ID as a mutable List.
 */
using System.Collections.Generic;
using Dorlavex.Database.Metadata;

namespace Dorlavex.Master.BuiltDatabase
{
    public interface IRestrictedDatabase
    {
        List<Stream> GetStreamsForUser(int userID);
    }
}
