/*
 * Supplies build details with no timing data: each database ID gets the provider's subdomain, no
 * last duration and zero stagger, so the deferral calculator enqueues all of them at the start
 * time.
 */
using System.Collections.Generic;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    internal class BuildDetailsProvider : IBuildDetailsProvider
    {
        public BuildDetailsProvider(string subdomain)
        {
            Subdomain = subdomain;
        }

        public string Subdomain { get; }

        public IEnumerable<DatabaseBuildDetail> GetBuildDetails(IEnumerable<int> databaseIDs)
        {
            foreach (var databaseID in databaseIDs)
            {
                yield return new DatabaseBuildDetail { DatabaseId = databaseID, Subdomain = Subdomain };
            }
        }
    }
}
