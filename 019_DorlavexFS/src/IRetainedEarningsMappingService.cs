/*
 * Sets and gets a database's retained earnings set-up by database id; subdomain and
 * legacyRetainedEarningsCode are optional and default to null.
 */
using Dorlavex.FS.Models;

namespace Dorlavex.FS
{
    public interface IRetainedEarningsMappingService
    {
        void SetRetainedEarningsMapping(int databaseId, IRetainedEarnings retainedEarnings, string subdomain = null);

        IRetainedEarnings GetRetainedEarningsMapping(int databaseId, string legacyRetainedEarningsCode = null);
    }
}
