/*
 * Gets build details for the given database IDs; the subdomain is exposed as a property.
 */
using System.Collections.Generic;

namespace Dorlavex.Models.Hangfire.DatabaseBuild.Scheduling
{
    public interface IBuildDetailsProvider
    {
        string Subdomain { get; }
        IEnumerable<DatabaseBuildDetail> GetBuildDetails(IEnumerable<int> databaseIDs);
    }
}
